/*
 * Builds a summary of a scan file from its scan records, grouped by scan type. Init walks every
 * record and keeps one child ScanFileInfo per scan-type value. ProcessScanRecord folds each record
 * into its child: polarity, method ID, m/z span, precursor m/z, collision energy, fragmentor and
 * product transitions. MergeScanTypes then unions every child into this instance. The top-level
 * object answers the file-wide properties, and GetMSScanTypeInformation hands back the per-type
 * children. Until Init has run, every property reports the constructor defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// One class serves both roles: the file-wide summary, whose scanTypeInfo holds the children, and
  /// each per-type child, whose scanTypeInfo stays empty.
  /// </summary>
  class ScanFileInfo : IBDAMSScanFileInformation, IBDAMSScanTypeInformation
  {
    #region Fields associated with IBDAMSScanFileInformation

    /// <summary>
    /// Distinct values in the order first seen, filled only from MS/MS records.
    /// </summary>
    ICoreList<double> collisionEnergies;
    ICoreList<double> fragmentorVoltages;

    DeviceType deviceType;
    bool hasMSData;
    IonizationMode ionModes;
    IonPolarity ionPolarity;
    /// <summary>
    /// Pairs of precursor m/z and product m/z collected from non-stepped MS/MS spectra.
    /// </summary>
    List<IRange> mrmTransitions;
    /// <summary>
    /// Grown by WidenRange from the m/z values actually present in the records.
    /// </summary>
    IRange mzScanRange;
    List<int> scanMethodNumbers;
    MSScanType scanTypes;
    List<double> simIons;
    MSStorageMode spectrumFormat;

    #endregion

    #region Fields internal to this class

    /// <summary>
    /// This information can only be obtained by examining the logging history which is derived from the workflow itself.
    /// As we are not currently implementing this feature, we currently marked this as false.
    /// </summary>
    bool fixedCycleDataPresent = false;
    long totalScansPresent = 0;
    /// <summary>
    /// Keyed by the record's raw scan-type value; only the top-level instance fills it, in Init.
    /// </summary>
    Dictionary<MSScanType, ScanFileInfo> scanTypeInfo;
    #endregion

    internal ScanFileInfo()
    {
      collisionEnergies = new CoreList<double>();
      fragmentorVoltages = new CoreList<double>();
      deviceType = DeviceType.Unknown;
      // Nothing in this class changes it, so FileHasMassSpectralData reports true.
      hasMSData = true;
      ionModes = IonizationMode.Unspecified;
      ionPolarity = IonPolarity.Unassigned;
      mrmTransitions = new List<IRange>();
      mzScanRange = new MinMaxRange();
      scanMethodNumbers = new List<int>();
      scanTypes = MSScanType.Unspecified;
      simIons = new List<double>();
      spectrumFormat = MSStorageMode.Unspecified;
      scanTypeInfo = new Dictionary<MSScanType, ScanFileInfo>();
    }

    #region IBDAMSScanFileInformation Members

    public ICoreList<double> CollisionEnergies
    {
      get { return collisionEnergies; }
    }

    public double[] CollisionEnergy
    {
      get
      {
        // Returns a fresh array, so callers can change it without touching the internal list.
        double[] v = new double[collisionEnergies.Count];
        collisionEnergies.CopyTo(v, 0);
        return v;
      }
    }

    public DeviceType DeviceType
    {
      get { return deviceType; }
    }

    public bool FileHasMassSpectralData
    {
      get { return hasMSData; }
    }

    public ICoreList<double> FragmentorVoltages
    {
      get { return fragmentorVoltages; }
    }

    public double[] FragmentorVoltage
    {
      get
      {
        double[] v = new double[fragmentorVoltages.Count];
        fragmentorVoltages.CopyTo(v, 0);
        return v;
      }
    }

    public IonizationMode IonModes
    {
      get { return ionModes; }
    }

    public IonPolarity IonPolarity
    {
      get { return ionPolarity; }
    }

    public MeasurementType MeaurementType
    {
      get { return MeasurementType.Unknown; }
    }

    public IRange[] MRMTransitions
    {
      get { return mrmTransitions.ToArray(); }
    }

    public MSLevel MSLevel
    {
      get
      {
        // Starts from MSLevel.All and ORs in the level that Enums maps each child's scan type to.
        // With no children, All itself is returned.
        MSLevel level = Agilent.MassSpectrometry.DataAnalysis.MSLevel.All;
        foreach (ScanFileInfo sfi in scanTypeInfo.Values)
        {
          level |= Enums.ToMSLevel(Enums.ToScanType(sfi.scanTypes));
        }
        return level;
      }
    }

    public double MzScanRangeMaximum
    {
      get { return mzScanRange.End; }
    }

    public double MzScanRangeMinimum
    {
      get { return mzScanRange.Start; }
    }

    public int[] ScanMethodNumbers
    {
      get { return scanMethodNumbers.ToArray(); }
    }

    public MSScanType ScanTypes
    {
      get { return scanTypes; }
    }

    public int ScanTypesInformationCount
    {
      get { return scanTypeInfo.Count; }
    }

    public double[] SIMIons
    {
      get { return simIons.ToArray(); }
    }

    public MSStorageMode SpectraFormat
    {
      get { return spectrumFormat; }
    }

    public long TotalScansPresent
    {
      get { return totalScansPresent; }
    }

    IBDAMSScanFileInformation IBDAMSScanFileInformation.Clone()
    {
      return this.Clone() as IBDAMSScanFileInformation;
    }

    public object Clone()
    {
      throw new ApplicationException(Properties.Resources.Msg_NotImplemented);
    }

    public bool Contains(MSScanType key)
    {
      // Tests the bits key shares with the merged scan-type flags, so a key naming several types
      // matches when any one of them was recorded.
      return ((scanTypes & key) != MSScanType.Unspecified);
    }

    public IBDAMSScanTypeInformation[] GetMSScanTypeInformation()
    {
      // The array is new, but its elements are the live child instances, in dictionary order.
      ScanFileInfo[] array = new ScanFileInfo[scanTypeInfo.Count];
      scanTypeInfo.Values.CopyTo(array, 0);
      return array;
    }

    public IBDAMSScanTypeInformation GetMSScanTypeInformation(MSScanType scanType)
    {
      IBDAMSScanTypeInformation retVal = null;
      // Exact key lookup. A combined flag value matches no child and yields null, as does a type
      // that never occurred.
      if (scanTypeInfo.ContainsKey(scanType))
      {
        retVal = scanTypeInfo[scanType];
      }
      return retVal;
    }

    public bool IsFixedCycleLengthDataPresent()
    {
      return fixedCycleDataPresent;
    }

    public bool IsMultipleSpectraPerScanPresent()
    {
      throw new ApplicationException(Properties.Resources.Msg_NotImplemented);
    }

    public IRange MassRange
    {
      get { throw new ApplicationException(Properties.Resources.Msg_NotImplemented); }
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
      throw new ApplicationException(Properties.Resources.Msg_NotImplemented);
    }
    #endregion

    #region IBDAMSScanTypeInformation Members

    IonPolarity IBDAMSScanTypeInformation.IonPolarities
    {
      get { return ionPolarity; }
    }

    MSScanType IBDAMSScanTypeInformation.MSScanType
    {
      get { return scanTypes; }
    }

    double[] IBDAMSScanTypeInformation.MzOfInterest
    {
      get { return simIons.ToArray(); }
    }


    IBDAMSScanTypeInformation IBDAMSScanTypeInformation.Clone()
    {
      throw new ApplicationException(Properties.Resources.Msg_NotImplemented);
    }

    bool IBDAMSScanTypeInformation.Contains(double mzOfInterest)
    {
      // Exact double equality, so 150.1 matches only a stored value that is bit-for-bit 150.1.
      return simIons.Contains(mzOfInterest);
    }
    #endregion

    internal void Init(MSScanData scanData)
    {
      // Records are grouped by type first; the file-wide values are built only afterwards by
      // MergeScanTypes.
      foreach (ScanRecord scanRecord in scanData.ScanRecords)
      {
        MSScanType key = (MSScanType)scanRecord.ScanType;
        ScanFileInfo si = null;
        if (scanTypeInfo.ContainsKey(key))
        {
          si = scanTypeInfo[key];
        }
        else
        {
          si = new ScanFileInfo();
          // The child's scanTypes is set here so MergeScanTypes can OR it into the file-wide
          // flags.
          si.scanTypes = key;
          scanTypeInfo.Add(key, si);
        }
        si.ProcessScanRecord(scanRecord);
      }
      MergeScanTypes();
      // Counts records, not cycles: three records sharing one cycle count as 3.
      totalScansPresent = scanData.ScanRecords.Count;
      deviceType = (DeviceType)scanData.ScanHeader.DeviceType;
      // Index 0 exists because header reading rejects a file with no spectrum formats.
      spectrumFormat = scanData.ScanHeader.GetSpectrumFormat(0).MSStorageMode;
    }

    void ProcessScanRecord(ScanRecord scanRecord)
    {
      ionPolarity = CombinePolarity(ionPolarity, (IonPolarity)scanRecord.IonPolarity);
      if (!scanMethodNumbers.Contains(scanRecord.ScanMethodID))
      {
        scanMethodNumbers.Add(scanRecord.ScanMethodID);
      }
      double[] mzValues = scanRecord.SpectrumData.MZValues;
      // A record with no m/z values leaves the range as it is.
      if (mzValues.Length > 0)
      {
        mzScanRange = WidenRange(mzScanRange, new MinMaxRange(mzValues.Min(), mzValues.Max()));
      }
      // Only MS/MS records contribute precursor m/z, energies, fragmentor values and transitions.
      MsMsScanRecord ms2Record = scanRecord as MsMsScanRecord;
      if (ms2Record != null)
      {
        if (!simIons.Contains(ms2Record.MzOfInterest))
        {
          simIons.Add(ms2Record.MzOfInterest);
        }
        AddOnce(collisionEnergies, ms2Record.CollisionEnergy);
        AddOnce(fragmentorVoltages, ms2Record.Fragmentor);
        SpectrumData specData = ms2Record.SpectrumData;
        // Stepped spectra add no transitions. For every other spectrum, each m/z value becomes one
        // transition from the precursor m/z.
        if (!(specData is SteppedSpectrumData))
        {
          foreach (double mz in specData.MZValues)
          {
            IRange range = new MinMaxRange(ms2Record.MzOfInterest, mz);
            range.DataUnit = DataUnit.NumOfMolecules;
            range.DataValueType = DataValueType.Int;
            // The duplicate check relies on how IRange compares for equality.
            if (!mrmTransitions.Contains(range))
            {
              mrmTransitions.Add(range);
            }
          }
        }
      }
    }


    /// <summary>
    /// Runs on the top-level instance after every record is processed. Its lists start empty, so
    /// they end as the ordered union of the children's lists. For example, a Positive child and a
    /// Negative child leave ionPolarity Mixed.
    /// </summary>
    void MergeScanTypes()
    {
      foreach (ScanFileInfo sfi in scanTypeInfo.Values)
      {
        scanTypes |= sfi.scanTypes;
        ionPolarity = CombinePolarity(ionPolarity, sfi.ionPolarity);
        foreach (int i in sfi.ScanMethodNumbers)
        {
          if (!scanMethodNumbers.Contains(i))
          {
            scanMethodNumbers.Add(i);
          }
        }
        foreach (double d in sfi.simIons)
        {
          if (!simIons.Contains(d))
          {
            simIons.Add(d);
          }
        }
        foreach (IRange r in sfi.mrmTransitions)
        {
          if (!mrmTransitions.Contains(r))
          {
            mrmTransitions.Add(r);
          }
        }
        foreach (double d in sfi.collisionEnergies)
        {
          AddOnce(collisionEnergies, d);
        }
        foreach (double d in sfi.fragmentorVoltages)
        {
          AddOnce(fragmentorVoltages, d);
        }
        mzScanRange = WidenRange(mzScanRange, sfi.mzScanRange);

      }
    }

    /// <summary>
    /// Adds the value unless the list holds it already.
    /// </summary>
    static void AddOnce(ICoreList<double> list, double value)
    {
      if (!list.Contains(value))
      {
        list.Add(value);
      }
    }

    /// <summary>
    /// The smallest range that holds both ranges; an empty range adds nothing.
    /// </summary>
    static IRange WidenRange(IRange range, IRange other)
    {
      // Example: [100, 500] widened by [50, 300] gives [50, 500]. If both ranges are empty, the
      // empty other is returned.
      if (range.IsEmpty() || other.IsEmpty())
      {
        return range.IsEmpty() ? other : range;
      }
      return new MinMaxRange(Math.Min(range.Start, other.Start), Math.Max(range.End, other.End));
    }

    /// <summary>
    /// Combines two polarity value. For example, if we have Positive and Negative, the result is mixed.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static IonPolarity CombinePolarity(IonPolarity p1, IonPolarity p2)
    {
      // Unassigned on either side yields the other value, and Mixed absorbs everything. Positive
      // with Unassigned stays Positive. Any p1 not listed, or any p2 not listed under Positive or
      // Negative, leaves the result Unassigned.
      IonPolarity combinedPolarity = IonPolarity.Unassigned;
      switch (p1)
      {
        case IonPolarity.Unassigned:
          combinedPolarity = p2;
          break;
        case IonPolarity.Mixed:
          combinedPolarity = IonPolarity.Mixed;
          break;
        case IonPolarity.Positive:
          switch (p2)
          {
            case IonPolarity.Positive:
            case IonPolarity.Unassigned:
              combinedPolarity = IonPolarity.Positive;
              break;
            case IonPolarity.Negative:
            case IonPolarity.Mixed:
              combinedPolarity = IonPolarity.Mixed;
              break;
          }
          break;
        case IonPolarity.Negative:
          switch (p2)
          {
            case IonPolarity.Negative:
            case IonPolarity.Unassigned:
              combinedPolarity = IonPolarity.Negative;
              break;
            case IonPolarity.Positive:
            case IonPolarity.Mixed:
              combinedPolarity = IonPolarity.Mixed;
              break;
          }
          break;
      }
      return combinedPolarity;
    }
  }
}
