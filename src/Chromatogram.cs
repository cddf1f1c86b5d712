/*
 * Builds an MS chromatogram from scan records. It keeps the scans a ChromatogramFilter accepts and
 * takes one Y value per scan from the subclass. GetChromatogram emits one point per accepted scan.
 * GetChromatogramWithCycleSum groups accepted scans by cycle number and passes them through
 * DoCycleSum, which yields one averaged time and one summed abundance per cycle. Both paths end in
 * InitChromatogram, which loads the points into the base store and sets units, drawing defaults,
 * time segments and a description. Subclasses supply the Y value, chromatogram type and title, and
 * the cycleSummed flag set by DoCycleSum is read later by InitChromatogram.
 */
using Agilent.MassSpectrometry.DataAnalysis;
using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    abstract internal class Chromatogram : MSChromatogram, IFXData, IXYData
    {
        /// <summary>
        /// Default title, kept until InitChromatogram replaces it with the subclass's GetTitle
        /// result; IXYData.Title returns it.
        /// </summary>
        private string title = "MSChromatogram";
        /// <summary>
        /// Stays null until InitChromatogram runs, so IFXData.Description returns null before
        /// either extraction method has been called.
        /// </summary>
        private IMSChromDescription chromDesc;
        /// <summary>
        /// Set only by DoCycleSum and copied into the description's IsCycleSummed; nothing on this
        /// instance sets it back to false.
        /// </summary>
        private bool cycleSummed;
        private INumericFormat numberFormat;

        /// <summary>
        /// numberFormat is dereferenced immediately, so it must not be null; the m/z format string
        /// is cached in mzFormat for subclasses to use.
        /// </summary>
        internal Chromatogram(INumericFormat numberFormat)
        {
            this.numberFormat = numberFormat;
            mzFormat = numberFormat.GetFormat(NumericColumnCategory.MZ); 
        }

        internal void GetChromatogram(MSScanData scanData, IPSetExtractChrom filter)
        {
            // The filter is built once per extraction and the same instance is handed to GetYValue
            // for every accepted scan.
            ChromatogramFilter chromFilter = new ChromatogramFilter(filter); 
            // rt and abundance stay index-aligned because each accepted scan appends to both.
            List<double> rt = new List<double>(); 
            List<double> abundance = new List<double>();
            // Points follow the enumeration order of ScanRecords; no sorting is done here.
            foreach (ScanRecord scanRecord in scanData.ScanRecords)
            {
                if (chromFilter.Includes(scanRecord))
                {
                    rt.Add(scanRecord.ScanTime);
                    abundance.Add(GetYValue(scanRecord, chromFilter));
                }
            }
            InitChromatogram(scanData, filter, rt, abundance);
        }

        internal void GetChromatogramWithCycleSum(MSScanData scanData, IPSetExtractChrom filter)
        {
            ChromatogramFilter chromFilter = new ChromatogramFilter(filter); 
            // Both maps gain a cycle key in the same step, so DoCycleSum can index the abundance
            // map with every key of the time map.
            Dictionary<int, List<double>> rtMap = new Dictionary<int, List<double>>();
            Dictionary<int, List<double>> abundanceMap = new Dictionary<int, List<double>>();

            // listCapacity counts scans added since the last new cycle key, and maxCapacity is the
            // largest such count so far, used to presize each new cycle's lists. Example: cycle 1
            // receives 3 scans, so when cycle 2 first appears maxCapacity becomes 3 and its lists
            // start with capacity 3.
            int listCapacity = 1;
            int maxCapacity = 1;

            foreach (ScanRecord scanRecord in scanData.ScanRecords)
            {
                if (chromFilter.Includes(scanRecord))
                {
                    int cycleNumber = scanRecord.CycleNumber;
                    if (!rtMap.ContainsKey(cycleNumber))
                    {
                        if ((listCapacity > maxCapacity))
                            maxCapacity = listCapacity;

                        List<double> rt = new List<double>(maxCapacity);
                        List<double> abundance = new List<double>(maxCapacity);
                        rt.Add(scanRecord.ScanTime);
                        abundance.Add(GetYValue(scanRecord, chromFilter));
                        rtMap.Add(cycleNumber, rt);
                        abundanceMap.Add(cycleNumber, abundance);
                        // The count restarts at 1 because the new cycle already holds the scan
                        // just added.
                        listCapacity = 1;
                    }
                    else
                    {
                        rtMap[cycleNumber].Add(scanRecord.ScanTime);
                        abundanceMap[cycleNumber].Add(GetYValue(scanRecord, chromFilter));
                        listCapacity++;
                    }
                }
            }

            List<double> averageRTs = new List<double>(rtMap.Count);
            List<double> abundanceSums = new List<double>(rtMap.Count);
            // Produces one output entry per distinct cycle number.
            DoCycleSum(rtMap, abundanceMap, averageRTs, abundanceSums);
            InitChromatogram(scanData, filter, averageRTs, abundanceSums);
        }

        /// <summary>
        /// For each cycle key, appends the mean of its times to averageRTs and the total of its
        /// abundances to abundanceSums in the same iteration, so the two outputs stay paired.
        /// Example: times 1.00, 1.02, 1.04 with abundances 100, 200, 300 give 1.02 and 600. Each
        /// cycle list is created holding its first scan, so the count used as divisor is at least
        /// 1.
        /// </summary>
        protected void DoCycleSum(Dictionary<int, List<double>> rt, Dictionary<int, List<double>> abundance, 
                                  List<double> averageRTs, List<double> abundanceSums)
        {
            List<double> rtList, abundanceList;
            double timeSum, sum;
            foreach (int key in rt.Keys)
            {
                rtList = rt[key];
                abundanceList = abundance[key];
                timeSum = 0;
                sum = 0;

                // calculate sum of RTs in a cycle
                foreach (double tValue in rtList)
                {
                    timeSum += tValue;
                }
                averageRTs.Add(timeSum / rtList.Count);

                // calculate sum of abundance in a cycle
                foreach (double abundValue in abundanceList)
                {
                    sum += abundValue;
                }
                abundanceSums.Add(sum);
            }
            // Must happen before InitChromatogram, which copies this flag into the description.
            cycleSummed = true;
        }

        /// <summary>
        /// Callers must pass equal-length, index-aligned lists of times and abundances.
        /// </summary>
        private void InitChromatogram(MSScanData scanData, IPSetExtractChrom filter, List<double> rt, List<double> abundance)
        {
            AcquisitionMetaData = scanData.AcquisitionMetaData;
            // If the store is not an IFXArrayStore or there are no points, no data is written, yet
            // limits, units and the description are still set, with a count of zero.
            IFXArrayStore fxStore = XYStore as IFXArrayStore;
            int numPts = rt.Count;

            if (fxStore != null && numPts > 0)
            {
                // create arrays to hold the FXData
                float[] abundanceArray = new float[abundance.Count];
                // Abundances are narrowed to float for the store, so precision beyond float is
                // lost.
                for (int i = 0; i < abundance.Count; i++)
                {
                    abundanceArray[i] = (float)abundance[i];
                }

                // The x range is taken from the first and last entries, so it matches the data's
                // span only when the times ascend.
                IMinMaxRange minMaxRange = new MinMaxRange(rt[0], rt[numPts - 1]);
                fxStore.SetData(rt.ToArray(), abundanceArray, -1, minMaxRange);
            }

            // Marked irregular because scan times and cycle averages are not evenly spaced.
            XYStore.XSamplingType = XSamplingType.IrregularDataInterval;
            Limits.Capacity = numPts;
            Limits.Count = numPts;

            DefaultDrawingMode = DrawingMode.Join;
            DefaultSuppressNegativeYValues = true;
            TimeSegments = scanData.TimeSegmentRangeCol;

            IDataUnits dataUnits = new DataUnits();
            dataUnits.XUnit = DataUnit.Minutes;
            dataUnits.XValueType = DataValueType.AcqTime;
            dataUnits.YUnit = DataUnit.Counts;
            dataUnits.YValueType = DataValueType.IonAbundance;
            DataUnits = dataUnits;

            // A new description is built on every extraction rather than reused.
            chromDesc = new MSChromDescription();
            chromDesc.ChromType = GetChromType();
            chromDesc.DataSource = new AcqDataSource();
            chromDesc.DataSource.SourcePath = scanData.DataDirectory;
            chromDesc.DataSource.DataSourceType = DataSourceType.Others;
            chromDesc.IsCycleSummed = cycleSummed;
            title = GetTitle(scanData, filter);
        }

        protected abstract double GetYValue(ScanRecord scanRecord, ChromatogramFilter chromFilter);
        protected abstract ChromType GetChromType();
        protected abstract string GetTitle(MSScanData scanData, IPSetExtractChrom filter);

        string IXYData.Title
        {
            get { return this.title; }
        }
        
        IDescription IFXData.Description
        {
            get
            {
                return this.chromDesc;
            }
        }

        internal INumericFormat NumberFormat
        {
            get
            {
                return this.numberFormat;
            }
        }
        protected string mzFormat;
    }
}
