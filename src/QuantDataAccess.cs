using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;


namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// This class provides access to any type of data
  /// </summary>
  public class QuantDataAccess : IDataAccess, IReadChromatogram, IReadSpectra, ISample, IActuals, IUserCalibration, IDisposable
  {
    private MSScanData scanData;
    private IPSetExtractChrom lastChromFilter;
    private IPSetUnits defaultPsetUnits;
    private IPSetPrecision defaultPsetPrecision;
    private INumericFormat numberFormat;
    private bool isOpen;

    /// <summary>
    /// Constructor for the QuantDataAccess class.  
    /// </summary>
    /// <param name="numberFormat">
    /// The number format to use when processing numbers.
    /// </param>
    public QuantDataAccess(INumericFormat numberFormat)
    {
      scanData = new MSScanData();
      defaultPsetUnits = new PSetUnits();
      defaultPsetPrecision = new PSetPrecision();
      this.numberFormat = numberFormat;
    }

    #region IDataAccess members


    #region IDisposable Members

    /// <summary>
    /// Standard Dispose pattern for freeing unmanaged resources.
    /// </summary>
    /// <remarks>
    /// see http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconfinalizedispose.asp
    /// </remarks>
    public void Dispose()
    {
      // Finalization is suppressed before disposing; this class declares no finalizer, so the call
      // only matters for a derived type that adds one.
      GC.SuppressFinalize(this);
      Dispose(true);
    }

    /// <summary>
    /// Standard Dispose pattern for freeing unmanaged resources.
    /// </summary>
    /// <remarks>
    /// see http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconfinalizedispose.asp
    /// </remarks>
    protected void Dispose(bool disposing)
    {
      // Only the scan data is released; there are no unmanaged members of its own, so a false
      // disposing does nothing.
      if (disposing)
      {
        // Dispose managed objects here
        scanData.Dispose();
      }
    }
    #endregion

    #region IDataAccess Members

    /// <summary>
    ///  Gets a pointer to the current <see cref="IAcqMetaData"/> instance.
    /// </summary>
    /// <value>The current <see cref="IAcqMetaData"/> instance.</value>
    public IAcqMetaData AcquisitionMetaData
    {
      get { return scanData.AcquisitionMetaData; }
    }

    /// <summary>
    /// gets the name of the acquisition/analysis data file or directory.
    /// </summary>
    public string DataFileName
    {
      get { return scanData.DataDirectory; }
    }

    /// <summary>
    /// Gets the IPSetUnits currently employed by the acquired/read spectrum data
    /// </summary>
    public IPSetUnits DataUnit
    {
      get { return defaultPsetUnits; }
    }

    /// <summary>
    /// gets the IBDAFileInformation instance containing information about the acquisition/analysis data file(s)
    /// </summary>
    public IBDAFileInformation FileInformation
    {
      get { return scanData.FileInfo; }
    }

    /// <summary> 
    /// Gets the overall mass range limit from the minimum and maximum m/z scan range of the data file
    /// </summary>
    public DoubleParameterLimit MassRangesOverallLimit
    {
      get
      {
        // FileInfo creates a fresh scan file information object when it has been cleared, so this
        // never reads a null reference from that source.
        IBDAMSScanFileInformation info = scanData.FileInfo.MSScanFileInformation;
        // Both ends are hard limits taken from the scanned m/z range of the run, for example 50 to
        // 1000 gives a limit that cannot be widened past either bound.
        return new DoubleParameterLimit(info.MzScanRangeMinimum, info.MzScanRangeMaximum, LimitType.Hard, LimitType.Hard);
      }
    }


    /// <summary>
    /// Gets the precision of the spectrum data from this IDataAccess instance.
    /// </summary>
    /// <returns>The precision of the spectrum data from this IDataAccess instance.</returns>
    public IPSetPrecision PrecisionType
    {
      get { return defaultPsetPrecision; }
    }

    /// <summary>
    /// gets or sets the schema directory used when saving or loading session files
    /// </summary>
    public string SchemaDefaultDirectory
    {
      get { throw new ApplicationException(Resources.Msg_NotImplemented); }
      set { throw new ApplicationException(Resources.Msg_NotImplemented); }
    }

    /// <summary>
    /// Closes the current open Data File.
    /// </summary>
    public void CloseDataFile()
    {
      // The scan data object is disposed and replaced by a fresh one, so a later OpenDataFile
      // reads into an instance that holds nothing of the closed file.
      scanData.Dispose();
      scanData = new MSScanData();
      isOpen = false;
    }

    public bool IsFileOpen()
    {
      return isOpen;
    }

    /// <summary>
    /// Gets the collection of Scan Records (additional scan information) that is data dependent (or determined at run time). 
    /// </summary>
    /// <returns>The collection of Scan Records</returns>
    public MSScanRecordCollection GetDataDependentScanInfo()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Get the element name for all the mass values corresponding to the selected time segment
    /// </summary>
    /// <param name="timesegmentID">selected time segment ID</param>
    /// <returns>collection of element names and mass values</returns>
    public Dictionary<double, string> GetElementNameCollection(int timesegmentID)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }


    /// <summary>
    /// Obtains mass delay time.
    /// </summary>
    /// <param name="dDelay">The mass delay given by the acquisition.</param>
    /// <returns>True if the value is obtained without any error. Otherwise false.</returns>
    public bool GetMsDeviceDelayTime(out double dDelay)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }


    /// <summary>
    /// Get combined start/end time stamps and the number of scans within this time segment.
    /// </summary>
    /// <returns>the start/end time stamps of selected time segment</returns>
    public IRange GetTimeSegmentDetails(int timesegmentID, out int numOfScans)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Gets or sets a datatable holding the current scan rejection criteria/values. Set this to reopen the session data file, applying the scan rejection applied
    /// </summary>
    /// <value>The scan rejection flag value table.</value>
    public DataTable ScanRejectionFlagValueTable
    {
      get { throw new ApplicationException(Resources.Msg_NotImplemented); }
      set { throw new ApplicationException(Resources.Msg_NotImplemented); }
    }

    /// <summary>
    /// Clears the scan rejection flag value table.
    /// </summary>
    public void ClearScanRejectionFlagValueTable()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Gets the start and end time for all the time segments.
    /// </summary>
    /// <returns>collection of start and end times of selected time segment</returns>
    public RangeCollection GetTimeSegmentRanges()
    {
      return scanData.TimeSegmentRangeCol;
    }

    /// <summary>
    /// determines whether an acquisition or method run, has been stopped prematurely or has ran to completeion
    /// </summary>
    /// <returns>Returns <see langword="true"/> if the acquisitoin or method run completed otherwise <see langword="false"/>.
    /// </returns>
    public bool IsAcquisitionStatusComplete()
    {
    	throw new ApplicationException(Resources.Msg_NotImplemented);
    }

    /// <summary>
    /// Determines whether data-dependent scan information is present in the session data file.
    /// </summary>
    /// <returns> <see langword="true"/> if the data is present otherwise, <see langword="false"/> </returns>
    public bool IsDataDependentScanInfoPresent()
    {
      // This reader never reports data-dependent scan information, matching
      // GetDataDependentScanInfo being unsupported.
      return false;
    }

    /// <summary>
    /// Opens the data file to read
    /// </summary>
    /// <param name="dataDir">data file name</param>
    /// <returns>True if the file open is successful. Otherwise false.</returns>
    public bool OpenDataFile(string dataDir)
    {
      // Any failure in reading propagates as an exception; isOpen stays unchanged and false is
      // never returned.
      scanData.ReadFromFile(dataDir);
      isOpen = true;
      // The return value is always true; callers learn of failure only through exceptions.
      return true;
    }

    /// <summary>
    /// Open the data file to read 
    /// </summary>
    /// <param name="dataDir">data file name</param>
    /// <param name="bOptimizeFileHandling">optimize file handling or not</param>
    /// <returns>True if the file open is successful. Otherwise false.</returns>
    public bool OpenDataFile(string dataDir, bool bOptimizeFileHandling)
    {
      // The optimize flag is ignored, so both overloads behave the same.
      return OpenDataFile(dataDir);
    }

    /// <summary>
    /// converts the session data file to an indexed data file for improved data access
    /// </summary>
    /// <returns>true if the conversion completed successfully, otherwise false</returns>
    public bool ConvertToIndexedData(bool overwrite)
    {
      var conversionResult = false;

      // The tree file lives under AcqData inside the run directory, so DataFileName must be the
      // acquisition folder, not a file.
      var treeFile = Path.Combine(this.DataFileName , @"AcqData/MSTree2.bin");
      // Conversion runs only when no tree file exists yet or the caller asks to overwrite;
      // otherwise the method returns false without touching the file, even though an indexed file
      // is present.
      if (!File.Exists(treeFile) || overwrite)
      {
        DevicesXmlReader xmlReader = new DevicesXmlReader(this.DataFileName);
        // The devices description must be read before conversion, because both the MS conversion
        // and the non-MS signal loop take their device information from this reader.
        xmlReader.Read();
        MSDataTree msTree = this.scanData.ConvertToIndexedData(xmlReader);
        // The non-MS tree shares the MS tree header, so setting NonMSDataPresent on that header
        // below is seen by both trees when they are written.
        NonMSDataTree nonMSTree = new NonMSDataTree(AccessType.Read, msTree.Header);

        // Without detector signals the non-MS tree stays as constructed and is still written after
        // the MS tree, so the file layout is the same either way.
        if (xmlReader.NonMsSignalsPresent)
        {
          msTree.Header.NonMSDataPresent = true;

          SignalConverter monitorConversion = new SignalConverter(this.DataFileName, nonMSTree);
          List<string> deviceList = new List<string>(xmlReader.GetDetectorDeviceList());
          // Each device has its signals converted before its non-MS spectra; both go into the
          // shared non-MS tree.
          foreach (string deviceKey in deviceList)
          {
            DeviceInfo device = xmlReader.GetDeviceByNameAndOrdinalNumber(deviceKey);
            monitorConversion.ConvertDeviceSignals(device);
            monitorConversion.ConvertNonMSSpectrumData(device);
          }
        }

        using (MemoryStream memoryStream = new MemoryStream())
        {
          using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
          {
            // The MS tree is written before the non-MS tree; a reader of the indexed file must
            // consume them in this same order.
            msTree.Write(binaryWriter);
            nonMSTree.Write(binaryWriter);

            // The whole tree is cast to int, so output of 2 GB or more does not fit this buffer
            // copy.
            int length = (int)memoryStream.Length;
            byte[] bytes = new byte[length];
            memoryStream.Position = 0;
            memoryStream.Read(bytes, 0, length);

            // FileMode.Create truncates an existing tree file, which is how overwrite replaces a
            // previous conversion; the file is only opened after both trees are fully serialized
            // in memory.
            using (FileStream file = new FileStream(treeFile, FileMode.Create))
            {
              file.Write(bytes, 0, length);
            }
            // True is set only after the file is written; an exception anywhere above escapes
            // instead of returning false.
            conversionResult = true;
          }
        }
      }
      
      return conversionResult;
    }

    /// <summary>
    /// Persist the scan rejection flag value override modifications in the session file, and close the session file.
    /// </summary>
    public void PersistScanRejectionFlagValueTable()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    public bool RefreshDataFile(out bool isNewDataPresent)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }


    /// <summary>
    /// Sets units and precision at at same time
    /// </summary>
    /// <param name="psetUnits">to change data display units</param>
    /// <param name="psetPrecision">to change data display units precision type</param>
    public void SetUnitPrecisionValue(IPSetUnits psetUnits, IPSetPrecision psetPrecision)
    {
      // Both settings are replaced together and are handed back as is through DataUnit and
      // PrecisionType; no copy is made.
      defaultPsetPrecision = psetPrecision;
      defaultPsetUnits = psetUnits;
    }

    /// <summary>
    /// updates retention time maps based on user-entered values for overall time delay and per-device offsets
    /// </summary>
    public void UpdateDelayInformation(IPSetDeviceDelayInfo psetDeviceDelay)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Returns isolation information for a given ScanType
    /// </summary>
    /// <returns>returns iisolation information for a given ScanType</returns>
    public MSScanRecordCollection GetScanRecordsInfo(MSScanType scanType)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Sets units
    /// </summary>
    /// <param name="psetUnits">to change data display units</param>
    public void SetUnitValue(IPSetUnits psetUnits)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Gets or sets the storage type for mass spectra that have the option to be read as trees or scans. Such as PeakData or ProfileData
    /// </summary>
    /// <value>one of the DesiredMSStorageType enumerations</value>
    public DesiredMSStorageType DesiredMSStorageTypeToUse
    {
      get { throw new ApplicationException(Resources.Msg_NotImplemented); }
      set { throw new ApplicationException(Resources.Msg_NotImplemented); }
    }


    #endregion
    #endregion

    #region IReadChromatogram
    /// <summary>
    /// Gets the time segment IDs being used in the current IDataAccess instance.
    /// </summary>
    /// <returns>The time segment IDs being used in the current IDataAccess instance.</returns>
    public int[] GetTimeSegmentsIDArray()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }


    /// <summary>
    /// Reads a single or multiple chromatogram(s) from the data file.
    /// </summary>
    /// <param name="extractParamSet">chromatogram extraction parameters</param>
    /// <returns>an array of <see cref="IChromatogram"/> instances</returns>
    public IChromatogram[] ReadChromatogram(IPSetExtractChrom extractParamSet)
    {
      IChromatogram[] chromArray = null;

      // Reference EIC and XIC requests share one extraction path; any other chromatogram type
      // apart from TIC leaves the array null, which is returned to the caller.
      if (ChromType.EICReference == extractParamSet.ChromatogramType 
			|| ChromType.XIC == extractParamSet.ChromatogramType)
      {
        chromArray = ReadEIC(extractParamSet);
      }
      else if (ChromType.TIC == extractParamSet.ChromatogramType)
      {
        chromArray = ReadTIC(extractParamSet);
      }

      return chromArray;
    }

    /// <summary>
    /// reads the XIC for the filter
    /// </summary>
    private IChromatogram[] ReadEIC(IPSetExtractChrom extractParamSet)
    {
      EIC chrom = new EIC(this.numberFormat);

      // Cycle summing is chosen by the run's data, not by the request, so the same request may be
      // served by either path.
      if (this.scanData.CanCycleSum)
      {
        chrom.GetChromatogramWithCycleSum(this.scanData, extractParamSet);
      }
      else
      {
        chrom.GetChromatogram(this.scanData, extractParamSet);
      }

      // Only EIC requests are remembered as the last filter; TIC reads leave it unchanged.
      this.lastChromFilter = extractParamSet;

      return new IChromatogram[] { chrom };
    }

    /// <summary>
    /// reads the TIC for the filter
    /// </summary>
    private IChromatogram[] ReadTIC(IPSetExtractChrom extractParamSet)
    {
      TIC chrom = new TIC(this.numberFormat);

      if (this.scanData.CanCycleSum)
      {
        chrom.GetChromatogramWithCycleSum(this.scanData, extractParamSet);
      }
      else
      {
        chrom.GetChromatogram(this.scanData, extractParamSet);
      }

      return new IChromatogram []{chrom};
    }


    /// <summary> 
    /// This method is meaningful for only Limit of quant functionality
    /// </summary>
    public IChromatogram[] ReadChromatogram(IPSetExtractChrom extractParamSet, IPSetExcludeMass excludeParamSet)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    #endregion

    #region IReadSpectra
    /// <summary>
    /// Reads a single mass spectrum from the data file.
    /// </summary>
    /// <param name="spectrumRequest">spectrum extraction parameters</param>
    /// <returns>an array of <see cref="ISpectrum"/> instances</returns>
    /// <remarks>Not all IDataAccess types will support some forms of spectrum extraction (such as SpecType.Average)</remarks>
    public ISpectrum[] ReadSpectrum(IPSetExtractSpectrum spectrumRequest)
    {
      // Each call builds a new spectrum object, so returned spectra are not shared between calls.
      Spectrum spectrum = new Spectrum(numberFormat);
      spectrum.GetSpectrum(scanData, spectrumRequest);
      return new ISpectrum[] { spectrum };
    }

    
    /// <summary>
    /// Reads a single background subtracted mass spectrum from the data file.
    /// </summary>
    /// <param name="spectrumRequest">spectrum extraction parameters</param>
    /// <param name="backgroundSpecArrayToSubtract">array of the background spectrum</param>
    /// <returns>an array of <see cref="ISpectrum"/> instances</returns>
    public ISpectrum[] ReadSpectrum(IPSetExtractSpectrum spectrumRequest, ISpectrum[] backgroundSpecArrayToSubtract)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Reads a single mass spectrum from the data file.
    /// </summary>
    /// <param name="specType">spectrum type from the <see cref="SpecType"/> enumeration</param>
    /// <param name="scanIDArray">array of scan IDs</param>
    /// <returns>The spectrum mass measurement data file corresponding to the scanNumber.</returns>
    public ISpectrum[] ReadSpectrum(SpecType specType, int[] scanIDArray)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Reads spectrum in the data file at the specified scanNumber.
    /// </summary>
    /// <param name="scanNumber">An int representing the scan to read.</param>
    /// <param name="bMassUnits">A bool determining whether the ISpectrum object returned will have mass units or not.</param>
    /// <returns>The spectrum mass measurement data file corresponding to the scanNumber.</returns>
    public ISpectrum ReadSpectrum(int scanNumber, bool bMassUnits)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Reads a single mass spectrum from the sample data file that corresponds to a mass chromatogram peak. 
    /// <seealso cref="IPSetExtractSpectrum"/> for available types of spectra that can be read.
    /// </summary>
    /// <param name="apseParameters">application parameters required to extract a spectrum from a peak of interest</param>
    /// <param name="specRequest">parameters for extracting spectrum</param>
    /// <param name="sourceChromatogram">Chromatogram from the data file corresponding to the SampleFile parameter.</param>
    /// <param name="backgroundSpectrum">array of background spectra in the same units as the sample spectrum</param>
    /// <param name="peakNumber">peak number of interest</param>
    /// <returns>The spectrum corresponding to the startTimeStamp, endTimeStamp, sampleType and normalizationTechnique</returns>
    public ISpectrum[] ReadSpectrum(IPSetPeakSpectrumExtraction apseParameters, IPSetExtractSpectrum specRequest, IChromatogram sourceChromatogram, ISpectrum[] backgroundSpectrum, long peakNumber)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Reads a single transposed mass spectrum from the data file.
    /// </summary>
    /// <param name="specType">spectrum type from the <see cref="SpecType"/> enumeration</param>
    /// <param name="scanIDArray">array of scan IDs</param>
    /// <param name="desiredStorageMode">the desired representation for the spectrum</param>
    /// <returns>The spectrum mass measurement data file corresponding to the scanNumber.</returns>
    public ISpectrum[] ReadSpectrum(SpecType specType, int[] scanIDArray, DesiredMSStorageType desiredStorageMode)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    #endregion


    /// <summary>
    /// This function extracts peak table based on the input parameters
    /// </summary>
    /// <param name="specRequest">Extract Spec Params set</param>
    /// <param name="apseParameters">Peaks Spectrum extraction</param>
    /// <param name="peakIDParam">Peak spectrum</param>
    public ISpectrum[] ReadSpectrum(IPSetExtractSpectrum specRequest, IPSetPeakSpectrumExtraction apseParameters, IPSetPeakID peakIDParam)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }



    /// <summary>
    /// This function extracts peak table based on the input parameters
    /// </summary>
    /// <param name="specRequest">Extract Spec Params set</param>
    /// <param name="apseParameters">Peaks Spectrum extraction</param>
    /// <param name="peakIDParam">Peak spectrum</param>
    /// <param name="startEndTimeRanges">start end time ranges</param>
    public ISpectrum[] ReadSpectrum(IPSetExtractSpectrum specRequest, IPSetPeakSpectrumExtraction apseParameters, IPSetPeakID peakIDParam, IPSetRangeCollection startEndTimeRanges)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Not implemented. Added for compatibility.
    /// </summary>
    public DataSet GetSampleData(SampleCategory category)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Not implemented. Added for compatibility.
    /// </summary>
    public DataSet GetSampleData(string internalNamePrefix)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Not implemented. Added for compatibility.
    /// </summary>
    public string GetSampleValue(string internalName)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Reads a single mass spectrum stored with MSSpectrum.ProfileData from the data file.
    /// </summary>
    /// <param name="rowIndex">scan position</param>
    /// <param name="bMassUnits">mass units</param>
    /// <param name="desiredStorageMode">desired mass spectrum storage mode</param>
    /// <returns>The spectrum at provided rowIndex</returns>
    public ISpectrum ReadSpectrum(int rowIndex, bool bMassUnits, DesiredMSStorageType desiredStorageMode)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Gets a list of Actual names
    /// </summary>
    /// <returns>Actuals' name list</returns>
    public string[] GetActualNames()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// retrieves list of user-provided named actual values at a particular time in minutes
    /// </summary>
    public DataSet GetActuals(double timeInMins)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// retrieves user-provided actual value distribution for named value
    /// </summary>
    public void GetActualValue(string actualDisplayName, out double[] xArray, out double[] yArray)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// determines if actual values are present in the session file
    /// </summary>
    public bool IsActualsPresent()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Clears any existing user calibration from the session file
    /// </summary>
    public void ClearUserCalibration()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// determines if user calibration is present for the corresponding session data file
    /// </summary>
    public bool IsUserCalibrationPresent()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Saves user calibration to data file
    /// </summary>
    public void SaveUserCalibration(IPSetTofCalibration psetTofCalib)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    /// <summary>
    /// Saves user calibration to data file using provided references spectra
    /// </summary>
    public void SaveUserCalibration(ISpectrum[] specArray, IPSetTofCalibration psetTofCalib)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }
  }

  /// <summary>
  /// Implementation of the IBDAFileInformation interface
  /// </summary>
  internal class FileInfo : IBDAFileInformation, System.ICloneable
  {
    private MSScanData scanData;
    private ScanFileInfo scanFileInfo;

    /// <summary>
    /// The scan data is held by reference, so DataFileName follows whatever directory the scan data
    /// currently holds.
    /// </summary>
    internal FileInfo(MSScanData scanData)
    {
      this.scanData = scanData;
      this.scanFileInfo = new ScanFileInfo();
    }

    public System.DateTime AcquisitionTime
    {
      get { throw new ApplicationException(Resources.Msg_NotImplemented); }
    }

    public string DataFileName
    {
      get { return scanData.DataDirectory; }
    }

    public IBDAMSScanFileInformation MSScanFileInformation
    {
      get
      {
        // Clear sets this field to null, so the getter recreates an empty instance on demand
        // instead of failing.
        if (null == scanFileInfo)
        {
          scanFileInfo = new ScanFileInfo();
        }

        return scanFileInfo;
      }
    }

    /// <summary>
    /// After Clear the scan file information is empty until it is filled again.
    /// </summary>
    public void Clear()
    {
      this.scanFileInfo = null;
    }

    IBDAFileInformation IBDAFileInformation.Clone()
    {
      // The explicit interface clone goes through Clone, so it raises the same not-implemented
      // exception.
      return this.Clone() as IBDAFileInformation;
    }

    public object Clone()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented);
    }

    public DataTable GetDeviceTable(StoredDataType desiredType)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    public DataTable GetSignalTable(string deviceNameOrdinalNumber, StoredDataType desiredType)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    public IRange GetSpectrumXAxisLimit(string deviceNameOrdinalNumber)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    public bool IsMSDataPresent()
    {
      // Any scan type bit inside MSScanType.All counts as MS data; a value of None gives false.
      return ((this.ScanFileInfo.ScanTypes & MSScanType.All) != MSScanType.None);
    }

    public bool IsNonMSDataPresent()
    {
      // Non-MS data is reported from the same scan type flags, not from the device description
      // used during conversion.
      return ((this.ScanFileInfo.ScanTypes & MSScanType.NonMS) != MSScanType.None);
    }

    public bool IsStoredDataTypePresent(string deviceNameOrdinalNumber, StoredDataType desiredType)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    public string GetDeviceName(DeviceType deviceType)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    public bool IsUVSpectralDataPresent()
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    public SeparationTechnique SeparationTechnique
    {
      get
      {
        return GetSeparationTechnique(this.DataFileName);
      }
    }

    /// <summary>
    /// gets the separation technique for a give data file name (expecting to be a directory or folder as used in QuantitativeAnalysis applicaitions)
    /// </summary>
    public static SeparationTechnique GetSeparationTechnique(string dataFileName)
    {
      // Any chromatography type other than GC, LC or CE, including unrecognised folders, is
      // reported as direct infusion.
      ChromatographyType chromType = ArcherUtil.GetChromatographyType(dataFileName);
        
      switch (chromType)
      {
        case ChromatographyType.GC: 
          return SeparationTechnique.GC;
        case ChromatographyType.LC: 
          return SeparationTechnique.LC;
        case ChromatographyType.CE: 
          return SeparationTechnique.CE;
        default: 
          return SeparationTechnique.DI;
      }
    }

    public MeasurementType MeasurementType
    {
      get { throw new ApplicationException(Resources.Msg_NotImplemented); }
    }

    public IRMStatus IRMStatus
    {
      get { throw new ApplicationException(Resources.Msg_NotImplemented); }
    }

    public bool IsUVSignalPresent(DeviceType devType, string signalName, ref string devName)
    {
      throw new ApplicationException(Resources.Msg_NotImplemented); 
    }

    internal ScanFileInfo ScanFileInfo
    {
      get { return (ScanFileInfo)this.MSScanFileInformation; }
    }
  }
}
