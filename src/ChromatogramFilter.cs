/*
 * Decides which scan records and m/z points belong in a chromatogram. A ChromatogramFilter holds a
 * scan time range, a scan type bit mask, an ion polarity and two sets of m/z ranges. These are
 * either copied from an IPSetExtractChrom or defaulted and then extended with AddMzOfInterest and
 * AddMzRange. Includes(ScanRecord) runs the header tests first and only then asks the record
 * itself through IsAcceptedBy. Includes(double) answers m/z questions through the MzFilterBase
 * contract.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    internal abstract class MzFilterBase
    {
        internal abstract bool Includes(double mzPoint);
    }

    internal class ChromatogramFilter : MzFilterBase
    {
        private DoubleSet mzOfInterestFilter;
        private DoubleRange scanTimeFilter;
        private DoubleSet mzFilter;
        private IonPolarity ionPolarity;
        /// <summary>
        /// Integer copy of ionPolarity, kept in step by SetIonPolarity so Includes can compare it
        /// with the record's integer polarity.
        /// </summary>
        private int ionPolarityIntValue;
        private MSScanType scanType;
        /// <summary>
        /// Integer copy of scanType used as a bit mask against the record's scan type.
        /// </summary>
        private int scanTypeValue;

        internal ChromatogramFilter()
        {
            // The default range accepts any scan time from zero upward, and both m/z sets start
            // empty.
            this.scanTimeFilter = new DoubleRange(0.0, double.MaxValue);
            this.mzOfInterestFilter = new DoubleSet();
            this.mzFilter = new DoubleSet();
            this.SetIonPolarity(IonPolarity.Unassigned);
            this.scanType = MSScanType.MultipleReaction;
            this.scanTypeValue = (int)scanType;
        }

        internal ChromatogramFilter(IPSetExtractChrom pset)
        {
            this.scanTimeFilter = new DoubleRange(pset.ScanRange);
            this.mzOfInterestFilter = new DoubleSet(pset.MzOfInterestFilter);
            this.mzFilter = new DoubleSet(pset.IncludeMassRanges);
            this.SetIonPolarity(pset.IonPolarityFilter);
            this.scanType = pset.MSScanTypeFilter;
            this.scanTypeValue = (int)scanType;
        }

        internal DoubleSet MzOfInterestFilter { get { return this.mzOfInterestFilter; } }
        internal DoubleRange ScanTimeFilter { get { return this.scanTimeFilter; } }
        internal DoubleSet MzFilter { get { return this.mzFilter; } }
        internal IonPolarity IonPolarity { get { return this.ionPolarity; } }
        internal int IonPolarityIntValue { get { return this.ionPolarityIntValue; } }
        internal MSScanType ScanType { get { return this.scanType; } }
        internal int ScanTypeValue { get { return this.scanTypeValue; } }

        internal void AddMzOfInterest(DoubleRange mzOfInterestRange)
        {
            this.mzOfInterestFilter.Add(mzOfInterestRange);
        }

        internal void AddMzRange(DoubleRange mzRange)
        {
            this.mzFilter.Add(mzRange);
        }

        /// <summary>
        /// Sets the enum and its integer copy together so the two never disagree.
        /// </summary>
        private void SetIonPolarity(IonPolarity ionPolarity)
        {
            this.ionPolarity = ionPolarity;
            this.ionPolarityIntValue = (int)ionPolarity;
        }

        internal bool Includes(ScanRecord scanRecord)
        {
            // All three tests must pass: the time lies in the range, the scan type shares at least
            // one bit with the mask, and the polarity matches, unless the filter's polarity is
            // Mixed, which accepts any record polarity.
            bool check = this.scanTimeFilter.Contains(scanRecord.ScanTime) &&
                               ((this.scanTypeValue & scanRecord.ScanType) != 0) &&
                         ((this.IonPolarityIntValue == scanRecord.IonPolarity) || (this.IonPolarity == IonPolarity.Mixed));

            if (check)
            {
                // IsAcceptedBy is reached only for records that passed the header tests, and it
                // receives this filter.
                check = scanRecord.IsAcceptedBy(this);
            }
            return check;
        }

        internal override bool Includes(double mzPoint)
        {
            // Only mzFilter is consulted here; mzOfInterestFilter is not used by this check.
            return this.mzFilter.Contains(mzPoint);
        }
    }
}
