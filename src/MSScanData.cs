/*
 * Loads an acquisition's MS scan file fully into memory, checks its header, opens whichever peak
 * or profile spectrum files exist, and reads scan records one after another until no scan bytes
 * remain. ReadFromFile drives the whole load. The readers live only during loading and are closed
 * in a finally block. After that, cycle numbers are checked or derived so that CanCycleSum is
 * known. The records stay in memory for conversion into an indexed MS data tree, and the schema,
 * time segments and file information are built lazily from the data directory, so ReadFromFile
 * must run before they are used.
 */
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

    /// <summary>
    /// Owns the three readers, the scan record list and the derived meta data. Dispose releases the
    /// schema and every record and clears the time segment ranges.
    /// </summary>
    public class MSScanData : System.IDisposable
    {
        public const string ACQ_DATA_DIR = "AcqData";

        /// <summary>
        /// Relative to the data directory; ReadFromFile joins it to the directory with
        /// Path.Combine, and the peak and profile paths below are joined the same way.
        /// </summary>
        public const string SCAN_FILE = ACQ_DATA_DIR + "/MSScan.bin";

        public const string PEAK_FILE = ACQ_DATA_DIR + "/MSPeak.bin";

        public const string PRO_FILE = ACQ_DATA_DIR + "/MSProfile.bin";
        
        private string                      dataDirectory;
        private System.IO.BinaryReader      scanReader;
        private System.IO.BinaryReader      peakReader;
        private System.IO.BinaryReader      profileReader;
        /// <summary>
        /// Stays false until CheckCycles or AddArcherCycleNumberHack finds more than one record in
        /// a cycle or more than one distinct cycle.
        /// </summary>
        private bool                        canCycleSum;

        private ScanRecordSchema                schema;
        private ScanHeader                      headerInfo;
        private System.Collections.Generic.List<ScanRecord>
                                                scanRecords;
        private AcquisitionMetaData             acqMetaData;
        private FileInfo                        fileInfo;
        private Agilent.MassSpectrometry.DataAnalysis.RangeCollection timeSegmentRangeCol;

        /// <summary>
        /// Byte length of the in-memory scan file. MoreScanRecordsToRead and EstimateRecordCount
        /// measure against it.
        /// </summary>
        private long                            scanFileSize;

        /// <summary>
        /// Bytes skipped after the leading integer of each peak or profile file header.
        /// </summary>
        private const int PEAK_CHECKSUM_BYTES = 64;

        private static readonly double[]        EMPTY_DOUBLE_ARRAY = new double[0];
        
        public MSScanData()
        {
            this.headerInfo     = new ScanHeader();
            // A value of -1 marks that no scan file has been read yet.
            this.scanFileSize   = -1;
            this.acqMetaData    = new AcquisitionMetaData();
        }
        
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }
        
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Closes any reader that is still open. After ReadFromFile has completed, all
                // three readers are already null.
                this.CloseReaders();

                if (this.schema != null)
                {
                    this.schema.Dispose();
                }
                if (this.scanRecords != null)
                {
                    // Records are disposable, so each one is disposed before the list is cleared
                    // and released.
                    foreach (ScanRecord eachScanRecord in this.scanRecords)
                    {
                        eachScanRecord.Dispose();
                    }
                    this.scanRecords.Clear();
                    this.scanRecords = null;
                }
                if (this.timeSegmentRangeCol != null)
                {
                    this.timeSegmentRangeCol.Clear();
                    this.timeSegmentRangeCol = null;
                }
                if (this.acqMetaData != null)
                {
                    this.acqMetaData = null;
                }
            }
        }
            
        internal AcquisitionMetaData AcquisitionMetaData
        {
            get
            {
                return this.acqMetaData;
            }
        }

        internal string DataDirectory
        {
            get
            {
                return this.dataDirectory;
            }
        }

        internal ScanRecordSchema ScanRecordSchema
        {
            get
            {
                // Built on first access from dataDirectory, so it must not be read before
                // ReadFromFile sets the directory. ReadOptionalFields reaches it during loading,
                // and CheckCycles acts only if it has been built.
                if (this.schema == null)
                {
                    this.schema = new ScanRecordSchema(this.dataDirectory);
                }
                return this.schema;
            }
        }

        internal System.IO.BinaryReader ScanReader
        {
            get
            {
                // Non-null only while ReadFromFile runs, because its finally block closes and
                // nulls the scan, peak and profile readers.
                return this.scanReader;
            }
        }
        
        internal System.IO.BinaryReader PeakReader
        {
            get
            {
                return this.peakReader;
            }
        }

        internal System.IO.BinaryReader ProfileReader
        {
            get
            {
                return this.profileReader;
            }
        }

        internal ScanHeader ScanHeader
        {
            get
            {
                return this.headerInfo;
            }
        }

        internal System.Collections.Generic.List<ScanRecord> ScanRecords
        {
            get
            {
                return this.scanRecords;
            }
        }

        internal Agilent.MassSpectrometry.DataAnalysis.RangeCollection TimeSegmentRangeCol
        {
            get
            {
                // Re-read whenever the cached collection is null or empty, so an empty result
                // triggers a fresh read on every access.
                if ((this.timeSegmentRangeCol == null) || (this.timeSegmentRangeCol.Count == 0))
                {
                    this.timeSegmentRangeCol = ArcherUtil.ReadTimeSegments(this.dataDirectory);
                }
                return this.timeSegmentRangeCol;
            }
        }

        internal Agilent.MassSpectrometry.DataAnalysis.IBDAFileInformation FileInfo
        {
            get
            {
                if (this.fileInfo == null)
                {
                    // Created and then initialised with this object, both once, on first access;
                    // ScanFileInfo.Init receives the loaded records through this.
                    this.fileInfo = new FileInfo(this);
                    this.fileInfo.ScanFileInfo.Init(this);
                }
                return this.fileInfo;
            }
        }

        internal bool CanCycleSum
        {
            get
            {
                // Meaningful only after ReadFromFile has run; it is false before then.
                return this.canCycleSum;
            }
        }

        /// <summary>
        /// Returns the number of scan records read. A failure inside ReadScanData is rethrown as an
        /// ApplicationException that names the directory and carries the original as its inner
        /// exception. Wrong-file-type and missing-spectrum-file errors are thrown unwrapped.
        /// </summary>
        internal int ReadFromFile(string dataDirectory)
        {
            int scanCount       = 0;

            try
            {
                // Stored first because InitMzReaders and the lazy schema build their paths from
                // it.
                this.dataDirectory  = dataDirectory;
                string file         = Path.Combine(dataDirectory, SCAN_FILE);
                this.scanReader     = this.CreateBinaryReaderFromMemory(file);
                // The whole file is in memory, so the stream length equals the file length; this
                // bounds the record loop.
                this.scanFileSize   = this.scanReader.BaseStream.Length;

                // Read from the start of the file. Its ScanRecordOffset, ScanRecordPadding and
                // NumSpectraPerScan later feed EstimateRecordCount.
                this.headerInfo.Read(this.scanReader);
                // Any file type other than an MS scan file is rejected before any spectrum file is
                // opened.
                if (this.headerInfo.FileType != FileType.MSScanFile)
                {
                    string message  = string.Format(
                                        System.Globalization.CultureInfo.CurrentUICulture,
                                        Resources.Msg_WrongScanFileType,
                                        this.headerInfo.FileType.ToString(),
                                        dataDirectory);
                    throw new System.ApplicationException(message);
                }

                this.InitMzReaders();

                try
                {
                    scanCount   = this.ReadScanData();
                }
                catch (System.Exception exc)
                {
                    string message  = string.Format(
                                        System.Globalization.CultureInfo.CurrentUICulture,
                                        Resources.Msg_ReadScanDataFailed,
                                        dataDirectory);
                    throw new System.ApplicationException(message, exc);
                }
            }
            finally
            {
                // Runs whether loading succeeded or failed, so no reader stays open afterwards.
                this.CloseReaders();
            
                // Runs after the readers are closed because it needs only the in-memory records.
                // Records read before an error still get cycle handling.
                this.CheckCycles();
            }
            return scanCount;
        }

        private System.IO.BinaryReader CreateBinaryReaderFromMemory(string filePath)
        {
            // Reads the whole file into a byte array, closes the file stream, and returns a reader
            // over a MemoryStream. The file is therefore not held open, and later reads do no disk
            // I/O. FileShare.Read lets other readers open the file meanwhile.
            System.IO.BinaryReader fileReader = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
    
            byte [] bytes                     = fileReader.ReadBytes((int)fileReader.BaseStream.Length);
            fileReader.Close();
            System.IO.BinaryReader memReader  = new BinaryReader(new MemoryStream(bytes));
    
            return memReader;
        }
    
        private void InitMzReaders()
        {
            string peakPath     = System.IO.Path.Combine(this.dataDirectory, PEAK_FILE);
            string profilePath  = System.IO.Path.Combine(this.dataDirectory, PRO_FILE);

            // Each spectrum file present is opened. GetMzReader returns null for the storage mode
            // whose file is absent.
            if (System.IO.File.Exists(peakPath))
            {
                this.peakReader = this.CreateBinaryReaderFromMemory(peakPath);
                // Skips the file header so the reader sits at the first byte after it.
                this.ReadMZHeader(this.peakReader);
            }
            if (System.IO.File.Exists(profilePath))
            {
                this.profileReader = this.CreateBinaryReaderFromMemory(profilePath);
                this.ReadMZHeader(this.profileReader);
            }
            // One spectrum file is enough; only when both are absent does loading stop.
            if ((this.peakReader == null) && (this.profileReader == null))
            {
                string message = string.Format(
                                    System.Globalization.CultureInfo.CurrentUICulture,
                                    Resources.Msg_NoSpectrumFileFound,
                                    this.dataDirectory);
                throw new System.ApplicationException(message);
            }
        }
        
        private void ReadMZHeader(System.IO.BinaryReader mzReader)
        {
            // The leading 32-bit value is read and discarded.
            mzReader.ReadInt32();
            
            // Together with the integer above, this consumes 4 + 64 = 68 bytes.
            mzReader.ReadBytes(PEAK_CHECKSUM_BYTES);
        }

        internal System.IO.BinaryReader GetMzReader(SpectrumFormat spectrumFormat)
        {
            System.IO.BinaryReader  mzReader    = null;
            // Only PeakOnly and ProfileOnly are served. Any other mode throws, even when both
            // files are open.
            switch (spectrumFormat.MSStorageMode)
            {
                case MSStorageMode.PeakOnly:
                    mzReader    = this.peakReader;
                    break;
                            
                case MSStorageMode.ProfileOnly:
                    mzReader    = this.profileReader;
                    break;
                            
                default:
                    string message  = string.Format(
                                        System.Globalization.CultureInfo.CurrentUICulture,
                                        Resources.Msg_UnsupportedStorageMode,
                                        spectrumFormat.MSStorageMode);
                    throw new System.ApplicationException(message);
            }
            return mzReader;
        }

        private void CloseReaders()
        {
            if (this.scanReader != null)
            {
                this.scanReader.Close();
                this.scanReader     = null;
            }
            if (this.peakReader != null)
            {
                this.peakReader.Close();
                this.peakReader     = null;
            }
            if (this.profileReader != null)
            {
                this.profileReader.Close();
                this.profileReader  = null;
            }
        }

        private int ReadScanData()
        {
            int     numScansRead    = 0;

            int scanRecordCount;
            int pointsPerScanHint;
            // The list is pre-sized from the estimate. The point hint can grow as records report
            // larger point counts.
            this.EstimateRecordCount(out scanRecordCount, out pointsPerScanHint);
            this.scanRecords    = new System.Collections.Generic.List<ScanRecord>(scanRecordCount);

            // ReadScanRecord returns null only once the scan bytes are exhausted, which ends the
            // loop. Each record is added to scanRecords inside that call.
            while (this.ReadScanRecord(ref pointsPerScanHint) != null)
            {
                numScansRead++;
            }
            // Runs once all records are loaded, so the meta data covers every scan time.
            this.CollectAcquisitionMetaData();

            return numScansRead;
        }

        private bool MoreScanRecordsToRead()
        {
            // True while unread bytes remain; for example, size 1000 at position 1000 gives false.
            // Any trailing bytes, even fewer than a full record, count as more to read.
            return ((this.scanFileSize - this.scanReader.BaseStream.Position) > 0);
        }

        private void CheckCycles()
        {
            // Skipped when loading stopped before the record list or the schema existed.
            if (this.schema != null && this.scanRecords != null)
            {
                if (this.schema.HasCycleNumber)
                {
                    // With stored cycle numbers, summing is possible only if some record's cycle
                    // differs from the first record's. For example, cycles 3,3,4 set true at the
                    // third record, while 3,3,3 or an empty list leave false.
                    this.canCycleSum    = false;
                    bool    firstTime   = true;
                    int     prevCycle   = 0;
                    int     thisCycle   = 0;

                    foreach (ScanRecord eachScanRecord in this.scanRecords)
                    {
                        thisCycle   = eachScanRecord.CycleNumber;
                        if (firstTime)
                        {
                            prevCycle   = thisCycle;
                            firstTime   = false;
                        }
                        else if (prevCycle != thisCycle)
                        {
                            this.canCycleSum = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a cycle field, cycles are derived from method IDs, and that step
                    // also sets canCycleSum.
                    this.AddArcherCycleNumberHack();
                }
            }
        }

        /// <summary>
        /// Derives cycle numbers from the scan method IDs when the
        /// scan record schema has no cycle number field.
        /// </summary>
        private void AddArcherCycleNumberHack()
        {
            bool    firstTime   = true;
            int     currCmdID   = 0;
            int     prevCmdID   = 0;
            int     currCycle   = 0;

            foreach (ScanRecord record in this.scanRecords)
            {
                currCmdID   = record.ScanMethodID;
                if (firstTime)
                {
                    prevCmdID   = currCmdID;
                    firstTime   = false;
                }
                // A new cycle starts whenever the method ID does not increase. The first record
                // always opens cycle 1 because prevCmdID equals its own ID, so IDs 1,2,3,1,2,3
                // give cycles 1,1,1,2,2,2.
                if (currCmdID <= prevCmdID)
                {
                    currCycle++;
                }
                record.CycleNumber  = currCycle;
                prevCmdID           = currCmdID;
            }
            // True when fewer cycles than records exist. The six records above give 2 < 6, which
            // is true; IDs 5,5,5 give cycles 1,2,3 and 3 < 3, which is false; an empty list gives
            // 0 < 0.
            this.canCycleSum    = currCycle < this.scanRecords.Count;
        }
        
        private void CollectAcquisitionMetaData()
        {
            int numRetrieved        = this.scanRecords.Count;
            double[]    xValues     = new double[numRetrieved];
            double[]    yValues     = new double[numRetrieved];

            int idx = 0;
            foreach (ScanRecord scan in this.scanRecords)
            {
                // X values are the scan times in record order, and every Y value is zero; both
                // arrays and the count reach the meta data through IAcqMetaData.
                xValues[idx]        = scan.ScanTime;
                yValues[idx]        = 0d;
                idx++;
            }

            {
                IAcqMetaData obj    = this.acqMetaData as IAcqMetaData;
                obj.SetData(xValues, yValues, numRetrieved);
            }
        }
        
        internal Quantitative.IndexedData.MSDataTree ConvertToIndexedData(DevicesXmlReader devicesReader)
        {
            // The tree is read-only, and its header is always filled from the data directory. Scan
            // points are added only when the devices file reports MS data and at least one record
            // is loaded.
            Quantitative.IndexedData.MSDataTree indexedContainer    = new Quantitative.IndexedData.MSDataTree(Quantitative.IndexedData.AccessType.ReadOnly);
            // Instrument type text that matches none of the known names maps to Unknown.
            Quantitative.IndexedData.InstrumentType instrumentType  = GetInstrumentTypeByName(ArcherUtil.ReadInstrumentType(this.dataDirectory));
            string instrumentName                                   = ArcherUtil.ReadInstrumentName(this.dataDirectory);

            Quantitative.IndexedData.DataHeader dataHeader          = new Quantitative.IndexedData.DataHeader();
            dataHeader.InstrumentType    = instrumentType;
            dataHeader.InstrumentName    = instrumentName;
            dataHeader.SeparationType    = Quantitative.FileInfo.GetSeparationTechnique(this.dataDirectory);
            indexedContainer.Header   = dataHeader;

            if (devicesReader.MsDataPresent &&
                (this.scanRecords != null) && (this.scanRecords.Count > 0))
            {
                indexedContainer.Header.MSDataPresent = true;

                // A single MSDataPoint is shared by all records. Each record overwrites its fields
                // before adding it, as MsScanRecord.ConvertToIndexedData does.
                Quantitative.IndexedData.MSDataPoint dataPoint  = new Quantitative.IndexedData.MSDataPoint(instrumentType);
                dataPoint.MixedPolaritiesPresent                = this.AreMixedPolaritiesPresent();
                
                foreach (ScanRecord record in this.scanRecords)
                {
                    record.ConvertToIndexedData(indexedContainer, dataPoint);
                }
            }
            return indexedContainer;
        }

        private bool AreMixedPolaritiesPresent()
        {
            // Polarities are folded with CombinePolarity, starting from Unassigned. The loop stops
            // at the first Mixed result, and an empty list returns false.
            IonPolarity collectivePolarity = IonPolarity.Unassigned;
            foreach (ScanRecord record in scanRecords)
            {
                collectivePolarity = ScanFileInfo.CombinePolarity(collectivePolarity, (IonPolarity)record.IonPolarity);
                if (collectivePolarity == IonPolarity.Mixed)
                {
                    return true;
                }
            }
            return false;
        }

        private static Quantitative.IndexedData.InstrumentType GetInstrumentTypeByName(string instrumentName)
        {
            // Exact, case-sensitive match; null or any other text falls through to Unknown.
            switch (instrumentName)
            {
                case "QQQ":
                    return Quantitative.IndexedData.InstrumentType.QQQ;
                case "TimeOfFlight":
                    return Quantitative.IndexedData.InstrumentType.TimeOfFlight;
                case "QTOF":
                    return Quantitative.IndexedData.InstrumentType.QTOF;
                default:
                    return Quantitative.IndexedData.InstrumentType.Unknown;
            }
        }

        private void EstimateRecordCount(out int scanRecordCount, out int pointsPerScanHint)
        {
            // Bytes after the header, divided by the size of one record plus its spectrum records,
            // give the record count. The count is floored at 1 so the hint division below never
            // divides by zero, even when the file is shorter than the offset.
            long fileDataBytes  = this.scanFileSize - this.headerInfo.ScanRecordOffset;
            int recordBytes     = ScanRecord.MRM_SCAN_RECORD_SIZE_IN_BYTES + this.headerInfo.ScanRecordPadding;
            int fullRecordBytes = recordBytes + ScanRecord.SPECTRUM_RECORD_SIZE_IN_BYTES * this.headerInfo.NumSpectraPerScan;
            scanRecordCount     = (int)(fileDataBytes / fullRecordBytes);
            scanRecordCount     = System.Math.Max(scanRecordCount, 1);
            
            const int pointRecordBytes  = 52;
            // The bytes left after the fixed record parts, spread over all records in 52-byte
            // units, give the points per scan. For example, 10000 data bytes with recordBytes 100
            // and fullRecordBytes 200 give 50 records and (10000 - 5000) / (52 * 50) = 1 point,
            // which is doubled below to 2.
            pointsPerScanHint           = (int)((fileDataBytes - scanRecordCount*recordBytes) / (pointRecordBytes * scanRecordCount));
            pointsPerScanHint           = System.Math.Max(pointsPerScanHint, 1);
            // Allow for 100% peak data in same format as profile data...
            pointsPerScanHint           *= 2;
        }

        private ScanRecord ReadScanRecord(ref int expectedMzCountPerScan)
        {
            ScanRecord scanRecord   = null;
            int pointLimit      = 0;
            if (this.MoreScanRecordsToRead())
            {
                // Reads the record's type code and builds the matching record with the current
                // capacity hint. The record then loads itself from this object's readers.
                int eachScanRecordType  = ScanRecord.ReadScanType(this.scanReader);
                scanRecord      = this.CreateScanRecord(
                                        (MSScanType)eachScanRecordType,
                                        expectedMzCountPerScan);
                pointLimit  = scanRecord.Load(this);
                // A larger point limit becomes the new hint, so later records start with enough
                // room; for example, hint 4 and limit 9 leave the hint at 9.
                if (pointLimit > expectedMzCountPerScan)
                {
                    expectedMzCountPerScan  = pointLimit;
                }
                this.scanRecords.Add(scanRecord);
            }
            return scanRecord;
        }

        private ScanRecord CreateScanRecord(MSScanType scanType, int mzCapacity)
        {
            ScanRecord record   = null;
            // Full and selected-ion scans become MsScanRecord. Product, precursor, neutral loss,
            // constant-ion and MRM scans become MsMsScanRecord. Any other code throws, and
            // ReadFromFile wraps that error.
            switch (scanType)
            {
                case MSScanType.Scan:
                case MSScanType.SelectedIon:
                    record  = new MsScanRecord(mzCapacity);
                    break;
                
                case MSScanType.Product:
                case MSScanType.PrecursorIon:
                case MSScanType.NeutralLoss:
                case MSScanType.ConstIon:
                case MSScanType.MRM:
                    record  = new MsMsScanRecord(mzCapacity);
                    break;
                
                default:
                    string message  = string.Format(
                                        System.Globalization.CultureInfo.CurrentUICulture,
                                        Resources.Msg_UnsupportedScanType,
                                        scanType);
                    throw new System.ApplicationException(message); 
            }
            return record;
        }
    }

    /// <summary>
    /// Scan record for plain MS and selected-ion scans. It reads its optional fields as the schema
    /// lists them, keeps the cycle number and polarity, and emits a TIC point followed by spectrum
    /// data.
    /// </summary>
    internal class MsScanRecord : Quantitative.ScanRecord
    {
        int ionPolarity;      // EnumIonPolarity
        
        protected static double[] dMzBuffer = new double[2];
        protected static double[] dAbundanceBuffer = new double[2];
        /// <summary>
        /// Static initialisers run in text order, so this is the abundance buffer's length, 2.
        /// </summary>
        protected static int dBufferSize = dAbundanceBuffer.Length;

        internal MsScanRecord()
        {
        }

        internal MsScanRecord(int capacity)
            : base(capacity)
        {
        }

        internal override int IonPolarity
        {
            get
            {
                return this.ionPolarity;
            }
        }

        private void ReadProfileFields_V1(System.IO.BinaryReader reader)
        {
            this.cycleNumber  = reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            this.ionPolarity            = reader.ReadInt32();
            reader.ReadDouble();
            reader.ReadDouble();
            reader.ReadDouble();
            reader.ReadDouble();
            reader.ReadDouble();
            reader.ReadDouble();
            reader.ReadDouble();
            reader.ReadInt32();
            reader.ReadInt32();
        }

        private void ReadPeakFields_V1(System.IO.BinaryReader reader)
        {
            this.ionPolarity        = reader.ReadInt32();
            reader.ReadDouble();
            reader.ReadDouble();
            reader.ReadDouble();
            reader.ReadDouble();
        }

        protected override void ReadOptionalFields(MSScanData scanData)
        {
            System.IO.BinaryReader  reader  = scanData.ScanReader;
            // Reads fields in schema order, each consuming its type's width (4 bytes for Int32 and
            // Single, 8 for Double and Int64) so the reader stays aligned for the next field. Only
            // CycleNumber and IonPolarity are kept; all other values are discarded.
            foreach (ScanRecordField each in scanData.ScanRecordSchema.Fields)
            {
                switch (each)
                {
                    case ScanRecordField.CalibrationID:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.CycleNumber:
                        // When this field is present, CheckCycles uses these stored values instead
                        // of deriving cycles from method IDs.
                        this.cycleNumber    = reader.ReadInt32();
                        break;
                    case ScanRecordField.Status:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.IonMode:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.IonPolarity:
                        this.ionPolarity    = reader.ReadInt32();
                        break;
                    case ScanRecordField.Fragmentor:
                        reader.ReadDouble();
                        break;
                    case ScanRecordField.CollisionEnergy:
                        reader.ReadDouble();
                        break;

                    case ScanRecordField.MzOfInterest:
                        reader.ReadDouble();
                        break;
                    case ScanRecordField.AbundanceLimit:
                        reader.ReadDouble();
                        break;
                    case ScanRecordField.SamplingPeriod:
                        reader.ReadDouble();
                        break;
                    case ScanRecordField.MeasuredMassRangeMin:
                        reader.ReadDouble();
                        break;
                    case ScanRecordField.MeasuredMassRangeMax:
                        reader.ReadDouble();
                        break;

                    case ScanRecordField.Threshold:
                        reader.ReadDouble();
                        break;
                    case ScanRecordField.ChargeState:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.FragmentationMode:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.IsFragmentorDynamic:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.IsCollisionEnergyDynamic:
                        reader.ReadInt32();
                        break;

                    case ScanRecordField.ChromScaleFactor:
                        reader.ReadSingle();
                        break;
                    case ScanRecordField.MassCalOffset:
                        reader.ReadInt64();
                        break;
                    case ScanRecordField.ActualsOffset:
                        reader.ReadInt64();
                        break;
                    case ScanRecordField.NumOfActualsPerScan:
                        reader.ReadInt64();
                        break;
                    case ScanRecordField.DDScanID:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.DDScanParamMz:
                        reader.ReadDouble();
                        break;

                    default:
                        break;
                }
            }
        }

        internal override bool IsAcceptedBy(ChromatogramFilter filter)
        {
            // Any chromatogram or spectrum filter accepts this record type.
            return true;
        }

        internal override bool IsAcceptedBy(SpectrumFilter filter)
        {
            return true;
        }
        
        internal override void ConvertToIndexedData(Quantitative.IndexedData.MSDataTree indexedData, Quantitative.IndexedData.MSDataPoint dataPt)
        {
            // The shared point is overwritten field by field. Collision energy, fragmentor and
            // selected m/z are zeroed so that values set by a previous MS/MS record do not carry
            // over.
            dataPt.ScanType              = (MSScanType)this.ScanType;
            dataPt.Polarity              = (IonPolarity)this.ionPolarity;
            dataPt.RetentionTime         = this.ScanTime;
            dataPt.CycleNumber           = this.cycleNumber;
            dataPt.TimeSegmentNumber     = this.TimeSegmentID;
            dataPt.CollisionEnergy       = 0;
            dataPt.FragmentorVoltage     = 0;
            dataPt.SelectedMz            = 0;
            // TIC is narrowed to float for the TIC point.
            dataPt.Abundance             = (float)this.TIC;
            
            indexedData.AddTICPoint(dataPt);

            // Spectrum data is converted after the TIC point and reuses the same point with these
            // fields already set.
            this.SpectrumData.ConvertToIndexedData(indexedData, dataPt);
        }
    }
}
