/*
 * Holds concrete spectrum data in several numeric widths and reads a binary spectrum-format
 * header. SpectrumDataFI and SpectrumDataDD keep paired m/z and abundance arrays. They sum
 * filtered abundances for chromatograms, merge filtered points into a shared m/z-keyed dictionary,
 * copy out their m/z values, and push each point into an indexed tree. The three stepped types
 * store only abundances, widened to double on read, and pass start and step to their base.
 * SpectrumFormat reads five integers, then one point-value format per declared value, then casts
 * the raw codes to enums.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Point list with float m/z and integer abundance; mz[i] pairs with abundance[i], so both
    /// arrays are expected to have the same length.
    /// </summary>
    internal class SpectrumDataFI : SpectrumData
    {
        private float[] mz;
        private int[] abundance;
        /// <summary>
        /// Single-point form: each value is wrapped in a one-element array so the loops below
        /// handle it like any list.
        /// </summary>
        internal SpectrumDataFI(float mz, int abundance)
        {
            this.mz = new float[] { mz };
            this.abundance = new int[] { abundance };
        }
        /// <summary>
        /// Keeps the given arrays themselves, so later changes by the caller show through here.
        /// </summary>
        internal SpectrumDataFI(float[] mz, int[] abundance)
        {
            this.mz = mz;
            this.abundance = abundance;
        }

        /// <summary>
        /// Adds up the abundance of each point whose m/z the filter includes. For example, m/z
        /// {100.1, 200.2} with abundances {5, 7} and a filter that includes only 200.2 gives 7.
        /// Empty arrays give 0.
        /// </summary>
        internal override double GetSummedYValue(ChromatogramFilter filter)
        {
            double accum = 0;
            for (int i = 0; i < mz.Length; i++)
            {
                if (filter.Includes(mz[i]))
                {
                    accum += abundance[i];
                }
            }
            return accum;
        }

        /// <summary>
        /// Merges the included points into the caller's dictionary, keyed by exact m/z. Repeated
        /// calls over several spectra sum abundances that fall on the same key, while values that
        /// differ only by rounding stay separate keys.
        /// </summary>
        internal override void AccumulateSpectrum(Dictionary<double, double> spectrum, SpectrumFilter specFilter)
        {
            // Assigned inside the condition so the same widened value is used for the filter test,
            // the lookup and the insert.
            double mzValue = 0;
            for (int i = 0; i < mz.Length; i++)
            {
                if (specFilter.Includes(mzValue = mz[i]))
                {
                    double curAbd = 0;
                    // TryGetValue before Add is needed because Add throws on a key that already
                    // exists.
                    if (spectrum.TryGetValue(mzValue, out curAbd))
                    {
                        spectrum[mzValue] = curAbd + abundance[i];
                    }
                    else
                    {
                        spectrum.Add(mzValue, abundance[i]);
                    }
                }
            }
        }

        internal override int Count
        {
            // Count comes from the abundance array's length.
            get { return abundance.Length; }
        }

        internal override double[] MZValues
        {
            get
            {
                // Array.Copy widens each float to double into a new array, so callers cannot
                // change the stored m/z values.
                double[] retVal = new double[mz.Length];
                Array.Copy(mz, retVal, retVal.Length);
                return retVal;
            }
        }

        /// <summary>
        /// The same dataPt instance is filled in and passed to AddDataPoint for every point in
        /// turn.
        /// </summary>
        internal override void ConvertToIndexedData(MSDataTree indexedData, MSDataPoint dataPt)
        {
            for (int i = 0; i < Count; i++)
            {
                dataPt.Mz = mz[i];
                dataPt.Abundance = abundance[i];
                indexedData.AddDataPoint(dataPt);
            }
        }
    }

    /// <summary>
    /// Stepped layout: only abundances are kept, and the base takes the start and step that place
    /// each index on the m/z axis.
    /// </summary>
    internal class SteppedSpectrumDataInt : SteppedSpectrumData
    {
        private int[] abundance;
        internal SteppedSpectrumDataInt(double mzStart, double mzStep, int[] abundance)
            : base(mzStart, mzStep)
        {
            this.abundance = abundance;
        }

        internal override double this[int index]
        {
            // Widens the stored int to double; an index outside 0..Count-1 throws
            // IndexOutOfRangeException.
            get { return abundance[index]; }
        }

        internal override int Count
        {
            get { return abundance.Length; }
        }
    }

    internal class SteppedSpectrumDataFloat : SteppedSpectrumData
    {
        private float[] abundance;
        internal SteppedSpectrumDataFloat(double mzStart, double mzStep, float[] abundance)
            : base(mzStart, mzStep)
        {
            this.abundance = abundance;
        }

        internal override double this[int index]
        {
            get { return abundance[index]; }
        }

        internal override int Count
        {
            get { return abundance.Length; }
        }
    }

    internal class SteppedSpectrumDataDouble : SteppedSpectrumData
    {
        private double[] abundance;
        internal SteppedSpectrumDataDouble(double mzStart, double mzStep, double[] abundance)
            : base(mzStart, mzStep)
        {
            this.abundance = abundance;
        }

        internal override double this[int index]
        {
            get { return abundance[index]; }
        }

        internal override int Count
        {
            get { return abundance.Length; }
        }
    }

    /// <summary>
    /// Same logic as SpectrumDataFI, but both m/z and abundance are stored as double.
    /// </summary>
    internal class SpectrumDataDD : SpectrumData
    {
        private double[] mz;
        private double[] abundance;
        internal SpectrumDataDD(double mz, double abundance)
        {
            this.mz = new double[] { mz };
            this.abundance = new double[] { abundance };
        }

        internal SpectrumDataDD(double[] mz, double[] abundance)
        {
            this.mz = mz;
            this.abundance = abundance;
        }

        internal override double GetSummedYValue(ChromatogramFilter filter)
        {
            double accum = 0;
            for (int i = 0; i < mz.Length; i++)
            {
                if (filter.Includes(mz[i]))
                {
                    accum += abundance[i];
                }
            }
            return accum;
        }

        internal override void AccumulateSpectrum(Dictionary<double, double> spectrum, SpectrumFilter specFilter)
        {
            double mzValue = 0;
            for (int i = 0; i < mz.Length; i++)
            {
                if (specFilter.Includes(mzValue = mz[i]))
                {
                    double curAbd = 0;
                    if (spectrum.TryGetValue(mzValue, out curAbd))
                    {
                        spectrum[mzValue] = curAbd + abundance[i];
                    }
                    else
                    {
                        spectrum.Add(mzValue, abundance[i]);
                    }
                }
            }
        }

        internal override int Count
        {
            get { return abundance.Length; }
        }

        internal override double[] MZValues
        {
            // Clone gives a new array, so the stored m/z values stay private.
            get { return (double[])mz.Clone(); }
        }

        internal override void ConvertToIndexedData(MSDataTree indexedData, MSDataPoint dataPt)
        {
            for (int i = 0; i < Count; i++)
            {
                dataPt.Mz = mz[i];
                // Abundance is narrowed to float to fit the data point, which can lose precision
                // for large or fine values.
                dataPt.Abundance = (float)abundance[i];
                indexedData.AddDataPoint(dataPt);
            }
        }
    }

    internal class SpectrumFormat
    {
        /// <summary>
        /// Covers the five 32-bit integers read first (5 × 4 = 20 bytes); the point-value formats
        /// that follow are not included.
        /// </summary>
        internal const int SIZE_IN_BYTES = 20;

        private int spectrumID;
        private int storageMode;
        private int compression;
        private int samplingType;
        private int numValuesPerPoint;

        private List<PointValueFormat> pointValueFormats;

        private MSStorageMode msStorageMode;
        private CompressionScheme compressionScheme;
        private XSamplingType xSamplingType;

        internal int SpectrumID
        {
            get { return spectrumID; }
        }
        internal int StorageMode
        {
            get { return storageMode; }
        }
        internal int CompressionCode
        {
            get { return compression; }
        }
        internal int SamplingCode
        {
            get { return samplingType; }
        }
        internal int NumValuesPerPoint
        {
            get { return numValuesPerPoint; }
        }

        internal MSStorageMode MSStorageMode
        {
            get { return msStorageMode; }
        }
        internal XSamplingType XSamplingType
        {
            get { return xSamplingType; }
        }
        internal CompressionScheme CompressionScheme
        {
            get { return compressionScheme; }
        }
        internal PointValueFormat[] PointValueFormats
        {
            // ToArray builds a new array on each call.
            get { return pointValueFormats.ToArray(); }
        }

        /// <summary>
        /// The read order defines the layout: ID, storage mode, compression, sampling, value count,
        /// then that many point-value formats. Until this runs, the list is null and
        /// PointValueFormats throws, and the enum properties hold their default values.
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            spectrumID = reader.ReadInt32();
            storageMode = reader.ReadInt32();
            compression = reader.ReadInt32();
            samplingType = reader.ReadInt32();
            numValuesPerPoint = reader.ReadInt32();

            // The capacity is preset from the count just read; a negative count makes the List
            // constructor throw ArgumentOutOfRangeException.
            pointValueFormats = new List<PointValueFormat>(numValuesPerPoint);
            for (int i = 0; i < numValuesPerPoint; i++)
            {
                PointValueFormat pvf = new PointValueFormat();
                pvf.Read(reader);
                pointValueFormats.Add(pvf);
            }

            InitDerivedFields();
        }

        private void InitDerivedFields()
        {
            // These enum casts do no checking, so a code with no named member passes through as
            // its bare numeric value.
            msStorageMode = (MSStorageMode)storageMode;
            xSamplingType = (XSamplingType)samplingType;
            compressionScheme = (CompressionScheme)compression;
        }
    }
}
