/*
 * Builds a mass spectrum from scan records, plus the title of a TIC chromatogram. GetSpectrum
 * turns the pset into a SpectrumFilter and then chooses one of two paths. If the time range is a
 * single point, it takes the record nearest that time. Otherwise it sums m/z abundances over every
 * matching record and divides them by the number of distinct cycles. Scan-type data are padded
 * with zero points, and the drawing store, units, description and title are filled. SpectrumFilter
 * accepts a record by time, scan-type bits, polarity and the record's own IsAcceptedBy check, and
 * accepts a point by the mass range. TIC supplies Y values and a title for the Chromatogram base.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Agilent.MassSpectrometry.DataAnalysis;
using System.Globalization;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// ScanRecordSchema matches XSD element names against these member names, so renaming a member
    /// stops the matching element from being recognized.
    /// </summary>
    internal enum ScanRecordField
    {
        CalibrationID = 9,
        CycleNumber = 10,
        Status = 11,
        IonMode = 12,
        IonPolarity = 13,
        Fragmentor = 14,
        CollisionEnergy = 15,
        MzOfInterest = 16,
        AbundanceLimit = 17,
        SamplingPeriod = 18,
        MeasuredMassRangeMin = 19,
        MeasuredMassRangeMax = 20,
        Threshold = 21,
        ChargeState = 22,
        FragmentationMode = 23,
        IsFragmentorDynamic = 24,
        IsCollisionEnergyDynamic = 25,
        ChromScaleFactor = 26,
        MassCalOffset = 27,
        ActualsOffset = 28,
        NumOfActualsPerScan = 29,
        DDScanID = 30,
        DDScanParamMz = 31
    }

    internal class Spectrum : MassSpectrum, ISpectrum, IFXData, IXYData
    {
        private ISpecDescription specDesc;
        private string title = "MSSpectrum";
        private INumericFormat numberFormat;
        private string mzFormat;
        private string rtFormat;
        
        internal Spectrum(INumericFormat numberFormat)
        {
            this.numberFormat = numberFormat;
            this.mzFormat = numberFormat.GetFormat(NumericColumnCategory.Mass);
            this.rtFormat = numberFormat.GetFormat(NumericColumnCategory.ChromaticRT);
        }

        internal void GetSpectrum(MSScanData scanData, IPSetExtractSpectrum filter)
        {
            // A zero-width time range, such as 2.5 to 2.5, means "the spectrum at this time"
            // rather than an average over a window.
            SpectrumFilter specFilter = new SpectrumFilter(filter);
            Dictionary<double, double> mzAbundance = null;
            int scanCount;
            if (specFilter.ScanRange.Min == specFilter.ScanRange.Max)
            {
                mzAbundance = GetSpectrumForSingleRT(scanData, specFilter, out scanCount);
            }
            else
            {
                mzAbundance = GetSpectrumImpl(scanData, specFilter, out scanCount);
            }
            // The SortedList orders points by ascending m/z. A null result, meaning no record
            // matched, becomes an empty spectrum.
            SortedList<double, double> spec =
                new SortedList<double, double>(mzAbundance != null ? mzAbundance : new Dictionary<double, double>());
            InitSpectrum(scanData, specFilter, filter, spec, scanCount);
            InitTitle(scanData, specFilter, filter, scanCount);
        }

        private Dictionary<double, double> GetSpectrumImpl(MSScanData scanData,
            SpectrumFilter specFilter, out int scanCount)
        {
            Dictionary<double, double> mzAbundance = null;
            scanCount = 0;
            // Counts changes of cycle number among the included records. Cycles 1,1,2,2,3 give 3,
            // and 1,2,1 also gives 3. Records with cycle 0 before any other cycle add nothing,
            // since tracking starts at 0.
            int lastProcessedCycle = 0;
            int currentCycle = 0;
            foreach (ScanRecord scanRecord in scanData.ScanRecords)
            {
                if (specFilter.Includes(scanRecord))
                {
                    currentCycle = scanRecord.CycleNumber;
                    if (currentCycle != lastProcessedCycle)
                    {
                        scanCount++;
                        lastProcessedCycle = currentCycle;
                    }
                    if (mzAbundance == null)
                    {
                        // Created lazily, sized from the first included record, so the method
                        // returns null when nothing matched.
                        mzAbundance = new Dictionary<double, double>(scanRecord.SpectrumData.Count);
                    }
                    scanRecord.SpectrumData.AccumulateSpectrum(mzAbundance, specFilter);
                }
            }
            return mzAbundance;
        }

        internal Dictionary<double, double> GetSpectrumForSingleRT(MSScanData scanData,
            SpectrumFilter specFilter, out int scanCount)
        {
            Dictionary<double, double> mzAbundance = null;
            // The time filter is ignored here. The nearest record that passes the other checks is
            // used even when it lies outside the requested range.
            ScanRecord scanRecord = FindNearestScanRecord(scanData, specFilter);
            if (scanRecord != null)
            {
                mzAbundance = new Dictionary<double, double>(scanRecord.SpectrumData.Count);
                scanRecord.SpectrumData.AccumulateSpectrum(mzAbundance, specFilter);
                scanCount = 1;
            }
            else
            {
                mzAbundance = new Dictionary<double, double>();
                scanCount = 0;
            }
            return mzAbundance;
        }

        private ScanRecord FindNearestScanRecord(MSScanData scanData, SpectrumFilter specFilter)
        {
            ScanRecord retVal = null;
            double rtValue = specFilter.ScanRange.Min;
            double smallestDiff = double.MaxValue;
            double thisDiff;
            foreach (ScanRecord scanRecord in scanData.ScanRecords)
            {
                if (specFilter.IncludesIgnoringRT(scanRecord))
                {
                    thisDiff = Math.Abs(rtValue - scanRecord.ScanTime);
                    // The strict comparison keeps the first of equally near records. The result is
                    // null if no record passes.
                    if (thisDiff < smallestDiff)
                    {
                        smallestDiff = thisDiff;
                        retVal = scanRecord;
                    }
                }
            }
            return retVal;
        }

        private void InitSpectrum(MSScanData scanData, SpectrumFilter specFilter, IPSetExtractSpectrum filter, SortedList<double, double> mzAbundance, int scanCount)
        {
            this.AcquisitionMetaData = scanData.AcquisitionMetaData;

            bool fillInTheGaps = IsScan(specFilter);
            // Padding applies only when IsScan is true, that is for types other than SIM and MRM,
            // and when there is at least one point.
            if (fillInTheGaps && mzAbundance.Count > 0)
            {
                FillInTheGaps(mzAbundance);
            }

            IFXArrayStore fxArray = this.XYStore as IFXArrayStore;
            int count = mzAbundance.Count;
            if (fxArray != null && count > 0)
            {
                // Keys come out in ascending order, so xval[0] and xval[count - 1] are the m/z
                // bounds used for the range below.
                double[] xval = new List<double>(mzAbundance.Keys).ToArray();
                float[] yval = new float[count];
                List<double> abundances = new List<double>(mzAbundance.Values);
                for (int i = 0; i < count; i++)
                {
                    // Averages per scan: a summed abundance of 900 over 3 counted scans is stored
                    // as 300.
                    yval[i] = (float)abundances[i] / scanCount;
                }
                MinMaxRange mmr = new MinMaxRange(xval[0], xval[count - 1]);
                fxArray.SetData(xval, yval, -1, mmr);
            }
            XYStore.XSamplingType = XSamplingType.MSCentroid;
            Limits.Capacity = count;
            Limits.Count = count;
            DefaultDrawingMode = IsScan(specFilter) ? DrawingMode.VerticalWithPoints : DrawingMode.Vertical;
            IDataUnits dataUnits = new DataUnits();
            dataUnits.XUnit = DataUnit.MZ;
            dataUnits.XValueType = DataValueType.Double;
            dataUnits.YUnit = DataUnit.EICAbundance;
            dataUnits.YValueType = DataValueType.Float;
            this.DataUnits = dataUnits;

            MassSpecDescription desc = new MassSpecDescription();
            desc.SpecType = SpecType.MassSpectrum;
            desc.DataSource = new AcqDataSource();
            desc.DataSource.SourcePath = scanData.DataDirectory;
            desc.DataSource.DataSourceType = DataSourceType.Local;

            // This is the requested time range, not the time span of the records actually used.
            IRange timeRange = new MinMaxRange(specFilter.ScanRange.Min, specFilter.ScanRange.Max);
            timeRange.DataUnit = DataUnit.Time;
            timeRange.DataValueType = DataValueType.Double;
            desc.OverallAcqTimeRange = timeRange;

            MSDetails details = new MSDetails();
            details.IonPolarity = filter.IonPolarityFilter;
            details.MSScanType = filter.MSScanTypeFilter;
            details.MZOfInterest = filter.MzOfInterestFilter;
            desc.MSDetails = details;
            this.specDesc = desc;
        }

        /// <summary>
        /// GetSpectrum calls this after InitSpectrum, so the no-data marker reflects the spectrum
        /// just filled. For example, a two-decimal time format yields "+ Scan (1.20-1.50 min, 4
        /// scans) " followed by the data folder name.
        /// </summary>
        private void InitTitle(MSScanData scanData, SpectrumFilter specFilter, IPSetExtractSpectrum filter, int scanCount)
        {
            StringBuilder sb = new StringBuilder(256);
            // Every polarity other than Minus is shown as "+".
            string polarityStr = specFilter.IonPolarity == IonPolarity.Minus ? "-" : "+";
            sb.Append(polarityStr);
            switch (specFilter.ScanType)
            {
                case MSScanType.Scan:
                    sb.Append(" Scan ");
                    AddScanRangeToTitle(sb, specFilter, scanCount);
                    break;
                case MSScanType.SIM:
                    sb.Append(" SIM ");
                    AddScanRangeToTitle(sb, specFilter, scanCount);
                    sb.Append(" (");
                    AddMzOfInterest(sb, filter);
                    sb.Append(") ");
                    break;
                case MSScanType.MRM:
                    sb.Append(" MRM ");
                    AddScanRangeToTitle(sb, specFilter, scanCount);
                    break;
                case MSScanType.ProductIon:
                    sb.Append(" Product Ion ");
                    AddScanRangeToTitle(sb, specFilter, scanCount);
                    sb.Append(" (");
                    AddMzOfInterest(sb, filter);
                    sb.Append(" -> **) ");
                    break;
                case MSScanType.PrecursorIon:
                    sb.Append(" Precursor Ion ");
                    AddScanRangeToTitle(sb, specFilter, scanCount);
                    sb.Append(" (** -> ");
                    AddMzOfInterest(sb, filter);
                    sb.Append(") ");
                    break;
                case MSScanType.NeutralLoss:
                    sb.Append(" Neutral Loss ");
                    AddScanRangeToTitle(sb, specFilter, scanCount);
                    sb.Append(" NL ");
                    break;
                case MSScanType.NeutralGain:
                    sb.Append(" Neutral Gain ");
                    AddScanRangeToTitle(sb, specFilter, scanCount);
                    sb.Append(" NG ");
                    break;
            }
            sb.Append(Path.GetFileName(scanData.DataDirectory));
            if (Count == 0)
            {
                sb.Append("   ***NO DATA POINTS***");
            }
            this.title = sb.ToString();
        }

        private void AddMzOfInterest(StringBuilder sb, IPSetExtractSpectrum filter)
        {
            // Only the first m/z-of-interest range is used, as its Center cast to AsymmetricRange.
            // "**" stands in when there is none.
            string mz = filter.MzOfInterestFilter != null && filter.MzOfInterestFilter.Count > 0 ?
                 ((AsymmetricRange)filter.MzOfInterestFilter[0]).Center.ToString(mzFormat, CultureInfo.CurrentUICulture) : "**";
            sb.Append(mz);
        }

        private void AddScanRangeToTitle(StringBuilder sb, SpectrumFilter specFilter, int scanCount)
        {
            sb.Append("(");
            sb.Append(specFilter.ScanRange.Min.ToString(rtFormat, CultureInfo.CurrentUICulture));
            sb.Append("-");
            sb.Append(specFilter.ScanRange.Max.ToString(rtFormat, CultureInfo.CurrentUICulture));
            sb.Append(" min, ");
            sb.Append(scanCount);
            sb.Append(" scans) ");
        }

        string IXYData.Title
        {
            get { return title; }
        }
        IDescription IFXData.Description
        {
            get { return specDesc; }
        }
        ISpecDescription ISpectrum.Description
        {
            get { return specDesc; }
        }

        /// <summary>
        /// Inserts zero-abundance points so that centroid-like scan data draw down to the baseline
        /// between distant peaks. Keys 100.0, 100.1, 100.2, 100.5, 101.0 give a smallest gap of
        /// 0.1, so minGap is 0.101 and maxGap is 0.202. The 0.3 gap gets 100.3 and 100.4, and the
        /// 0.5 gap gets 100.6 and 100.9.
        /// </summary>
        private void FillInTheGaps(SortedList<double, double> mzAbundance)
        {
            // Estimate the smallest gap between mz values
            double[] keys = new double[mzAbundance.Count];
            // Iterating a copied key array lets the loop below add to mzAbundance without
            // disturbing the enumeration.
            mzAbundance.Keys.CopyTo(keys, 0);
            
            double prevMz = double.MinValue;
            double smallestGap = double.MaxValue;
            foreach (double currMz in keys)
            {
                // The first gap is measured from double.MinValue, which is huge, so it only wins
                // when nothing smaller follows.
                double gap = currMz - prevMz;
                if (gap < smallestGap)
                {
                    smallestGap = gap;
                }
                prevMz = currMz;
            }

            //  Set a tolerance of .1 m/z 
            const double tolerance = .1;
            // Rounds to the nearest multiple of 0.1: 0.27 becomes 0.3, and 0.04 becomes 0, which
            // the next line raises to 0.1.
            smallestGap = (int)((smallestGap / tolerance) + .5) * tolerance;
            smallestGap = Math.Max(smallestGap, tolerance);

            // Fill in the gaps where minGap exists between keys
            double minGap = smallestGap * 1.01;
            double maxGap = minGap * 2;

            // Starting at the first key makes the first gap 0, so no point is inserted before the
            // spectrum.
            prevMz = keys[0];
            foreach (double curMz in keys)
            {
                double gap = curMz - prevMz;

                // Wider than two steps: zeros are placed one step after the previous peak and one
                // step before the current one.
                if (gap > maxGap)
                {
                    mzAbundance.Add(curMz - smallestGap, 0);
                    mzAbundance.Add(prevMz + smallestGap, 0);
                }
                else if (gap > minGap)
                {
                    // Between one and two steps: a single zero goes at the midpoint.
                    mzAbundance.Add(.5 * (curMz + prevMz), 0);
                }

                prevMz = curMz;
            }
        }

        private static bool IsScan(SpectrumFilter specFilter)
        {
            return (MSScanType.SIM != specFilter.ScanType) && (MSScanType.MRM != specFilter.ScanType);
        }
    }

    /// <summary>
    /// Selects scan records by retention time, scan type, polarity and the record's own check.
    /// Includes(double) accepts the m/z values inside the mass range.
    /// </summary>
    internal class SpectrumFilter : MzFilterBase
    {
        private DoubleSet mzOfInterestFilter;
        private DoubleRange scanTimeFilter;
        private DoubleRange mzRange;
        private IonPolarity ionPolarity;
        private int ionPolarityIntValue;
        private IRange totalScanRange;
        private MSScanType scanType;
        private int scanTypeValue;

        internal SpectrumFilter()
        {
            // With no pset, the filter covers all times and masses, has Unknown polarity and
            // selects MRM.
            totalScanRange = new MinMaxRange(0d, double.MaxValue);
            scanTimeFilter = new DoubleRange(totalScanRange);
            mzOfInterestFilter = new DoubleSet();
            mzRange = new DoubleRange(0d, double.MaxValue);
            SetIonPolarity(IonPolarity.Unknown);
            scanType = MSScanType.MRM;
            scanTypeValue = (int)scanType;
        }

        internal SpectrumFilter(IPSetExtractSpectrum pset)
        {
            // Only the first scan range in the pset is honoured.
            totalScanRange = pset.ScanRange != null && pset.ScanRange.Count > 0 ?
                pset.ScanRange[0] : new MinMaxRange(0d, double.MaxValue);
            scanTimeFilter = new DoubleRange(totalScanRange);
            mzOfInterestFilter = new DoubleSet(pset.MzOfInterestFilter);
            // A null or empty mass range means every m/z from 0 upward is accepted.
            mzRange = pset.MassRange != null && !pset.MassRange.IsEmpty() ?
                new DoubleRange(pset.MassRange) : new DoubleRange(0d, double.MaxValue);
            SetIonPolarity(pset.IonPolarityFilter);
            scanType = pset.MSScanTypeFilter;
            scanTypeValue = (int)scanType;
        }

        internal IonPolarity IonPolarity
        {
            get { return ionPolarity; }
        }
        internal int IonPolarityIntValue
        {
            get { return ionPolarityIntValue; }
        }
        internal DoubleRange ScanRange
        {
            get { return scanTimeFilter; }
        }
        internal IRange TotalScanRange
        {
            get { return totalScanRange; }
        }
        internal DoubleSet MzOfInterestFilter
        {
            get { return mzOfInterestFilter; }
        }
        internal MSScanType ScanType
        {
            get { return scanType; }
        }
        internal int ScanTypeValue
        {
            get { return scanTypeValue; }
        }
        internal void AddMzOfInterest(DoubleRange mzOfInterestRange)
        {
            mzOfInterestFilter.Add(mzOfInterestRange);
        }

        private void SetIonPolarity(IonPolarity ionPolarity)
        {
            this.ionPolarity = ionPolarity;
            ionPolarityIntValue = (int)ionPolarity;
        }
        internal bool Includes(ScanRecord scanRecord)
        {
            // The cheap time check runs first; the remaining checks run only for records inside
            // the time range.
            return scanTimeFilter.Contains(scanRecord.ScanTime) && IncludesIgnoringRT(scanRecord);
        }

        internal bool IncludesIgnoringRT(ScanRecord scanRecord)
        {
            // Scan type matches when any bit is shared with the record's value. Polarity must
            // equal the record's value exactly, unless the filter is MinusAndPlus. A filter set to
            // Unknown therefore accepts only records stored with that same value.
            bool retVal = ((scanTypeValue & scanRecord.ScanType) != 0) &&
                ((this.IonPolarityIntValue == scanRecord.IonPolarity) ||
                 (this.IonPolarity == IonPolarity.MinusAndPlus));
            if (retVal)
            {
                // Only records that pass type and polarity are handed to the record's IsAcceptedBy
                // check.
                retVal = scanRecord.IsAcceptedBy(this);
            }
            return retVal;
        }

        internal override bool Includes(double mz)
        {
            return mzRange.Contains(mz);
        }
    }

    internal class TIC : Chromatogram
    {
        internal TIC(INumericFormat numberFormat)
            : base(numberFormat)
        {
        }
        protected override double GetYValue(ScanRecord scanRecord, ChromatogramFilter chromFilter)
        {
            return scanRecord.TIC;
        }
        protected override ChromType GetChromType()
        {
            return ChromType.TIC;
        }
        protected override string GetTitle(MSScanData scanData, IPSetExtractChrom filter)
        {
            StringBuilder sb = new StringBuilder(256);
            bool bPlus = true;
            switch (filter.IonPolarityFilter)
            {
                case IonPolarity.Plus:
                    bPlus = true;
                    break;
                case IonPolarity.Minus:
                    bPlus = false;
                    break;
                case IonPolarity.MinusAndPlus:
                case IonPolarity.Unknown:
                    // For mixed or unknown filters, the first record's polarity decides the sign;
                    // with no records, "+" is used.
                    if (scanData.ScanRecords.Count > 0)
                    {
                        ScanRecord scanRecord = scanData.ScanRecords[0];  // can't assume the 1st one is +, it is not true
                        bPlus = (scanRecord.IonPolarity == (int)IonPolarity.Plus);
                    }
                    break;
            }
            MSScanType scanType = MSScanType.MRM; // default it to MRM
            try
            {
                // With no records, the index throws, the catch swallows it, and the title falls
                // back to MRM.
                scanType = (MSScanType)scanData.ScanRecords[0].ScanType;    
            }
            catch (Exception)
            {
            }
            string scanName = null;
            if (MSScanType.MRM == scanType) // special case
            {
                scanName = "MRM";
            }
            else if (MSScanType.SIM == scanType)
            {
                scanName = "SIM";
            }
            else
            {
                // Types other than MRM and SIM use the name BaseUtilities.GetEnumString gives, for
                // example in "- TIC ... (** -> **) " followed by the folder name.
                scanName = BaseUtilities.GetEnumString(scanType, false);
            }

            sb.Append(bPlus ? "+" : "-");
            sb.Append(" TIC ");
            sb.Append(scanName);
            sb.Append(" (** -> **) ");

            sb.Append(Path.GetFileName(scanData.DataDirectory));
            if (Count == 0)
            {
                sb.Append("   ***NO DATA POINTS***");
            }
            return sb.ToString();
        }
    }
}
