/*
 * Reads one scan record and the point data of its spectra from a binary mass-spectrometry file,
 * then passes MS/MS scans on to filters and to an indexed data tree. Load drives the sequence.
 * ScanRecord reads the fixed header fields, and the subclass reads whichever optional fields the
 * file's scan record schema lists. Reserved padding is then skipped, and ReadSpectrum walks the
 * per-spectrum entries, pulling each spectrum's m/z and abundance values from an m/z reader at a
 * stored offset. The decoded points land in the shared spectrumData field as a typed SpectrumData
 * object, chosen by the m/z and abundance data types. Truncated input surfaces as an
 * ApplicationException carrying the scan ID, and for spectra also the spectrum ID.
 */
using System;
using System.IO;


namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Base for a scan record read from MSScanData. It holds the common header fields and the
    /// spectrum decoded by Load, while subclasses supply polarity, optional-field parsing, filter
    /// checks and conversion to indexed data.
    /// </summary>
    internal abstract class ScanRecord : IDisposable
    {
        internal const int MRM_SCAN_RECORD_SIZE_IN_BYTES = 96;
        /// <summary>
        /// Each per-spectrum entry consumed in ReadSpectrum is 4 + 8 + 4 + 4 + 4×8 = 52 bytes,
        /// matching this size; ReadRequiredFields also consumes 4+4+4+8+4+4+8+8+8 = 52 bytes.
        /// </summary>
        internal const int SPECTRUM_RECORD_SIZE_IN_BYTES = 52;
        /// <summary>
        /// Capacity passed on by the parameterless constructors of ScanRecord and MsMsScanRecord.
        /// </summary>
        internal const int DEFAULT_CAPACITY = 2;

        private int scanID;
        private int scanMethodID;
        private double scanTime;
        private int scanType;
        private double tic;
        private int timeSegmentID;
        /// <summary>
        /// Starts at -1 in the constructor and is replaced when an optional cycle number field is
        /// read or through the CycleNumber setter.
        /// </summary>
        protected int cycleNumber;
        /// <summary>
        /// Each decoded spectrum overwrites this field. After Load it holds the last spectrum whose
        /// m/z reader was available, or keeps its previous value (null for a fresh record) if none
        /// was.
        /// </summary>
        protected SpectrumData spectrumData;

        /// <summary>
        /// Delegates to the capacity constructor with DEFAULT_CAPACITY, which is 2.
        /// </summary>
        internal ScanRecord()
            : this(DEFAULT_CAPACITY)
        { }

        internal ScanRecord(int capacity)
        {
            // -1 is the value ConvertToIndexedData passes on when no cycle number field was read.
            cycleNumber = -1;
            spectrumData = null;
        }

        /// <summary>
        /// Suppresses finalization, then drops the spectrum reference through Dispose(true).
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// With disposing true, releases this record's reference to its spectrum data so it can be
        /// collected; with false it does nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (spectrumData != null)
                {
                    spectrumData = null;
                }
            }
        }

        internal abstract int IonPolarity
        {
            get;
        }

        /// <summary>
        /// Called by Load right after the required fields. Implementations must consume exactly the
        /// bytes of the optional fields, in schema order, so that the padding skip and the spectrum
        /// entries start at the right position.
        /// </summary>
        protected abstract void ReadOptionalFields(MSScanData scanData);

        /// <summary>
        /// The subclass decides whether this scan passes a chromatogram filter; MsMsScanRecord
        /// tests its m/z of interest.
        /// </summary>
        internal abstract bool IsAcceptedBy(ChromatogramFilter filter);

        internal abstract bool IsAcceptedBy(SpectrumFilter filter);

        /// <summary>
        /// The subclass writes this scan's header values into dataPt and adds them, together with
        /// the spectrum, to indexedData.
        /// </summary>
        internal abstract void ConvertToIndexedData(IndexedData.MSDataTree indexedData, IndexedData.MSDataPoint dataPt);

        internal int ScanID
        {
            get { return scanID; }
        }

        internal int ScanMethodID
        {
            get { return scanMethodID; }
        }

        internal double ScanTime
        {
            get { return scanTime; }
        }

        internal int ScanType
        {
            get { return scanType; }
        }

        internal double TIC
        {
            get { return tic; }
        }

        public int TimeSegmentID
        {
            get { return timeSegmentID; }
        }

        /// <summary>
        /// Settable, so callers can assign a cycle number after loading; Load itself sets it only
        /// through the subclass's optional fields.
        /// </summary>
        internal int CycleNumber
        {
            get { return cycleNumber; }
            set { cycleNumber = value; }
        }

        internal SpectrumData SpectrumData
        {
            get { return spectrumData; }
        }

        /// <summary>
        /// Reads one full scan from scanData.ScanReader, which must be positioned at the start of a
        /// scan record, and returns the largest point count among its spectra. The order (required
        /// fields, optional fields, padding, spectrum entries) follows the file layout; changing it
        /// would misread every later field.
        /// </summary>
        internal int Load(MSScanData scanData)
        {
            BinaryReader reader = scanData.ScanReader;
            int maxPointCount;
            try
            {
                ReadRequiredFields(reader);

                ReadOptionalFields(scanData);
                
                // Skip any reserved fields.
                if (scanData.ScanHeader.ScanRecordPadding > 0)
                {
                    // Seeks relative to the current position so the reader lands on the first
                    // spectrum entry; padding of 0 or less skips nothing.
                    reader.BaseStream.Seek(scanData.ScanHeader.ScanRecordPadding, SeekOrigin.Current);
                }
            }
            catch (EndOfStreamException)
            {
                // EOF in the header becomes an ApplicationException naming scanID. If EOF hit
                // before scanID itself was read, the value shown is whatever the field held
                // before, 0 for a new record.
                throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentUICulture,Properties.Resources.Msg_EOFInScanRecord, this.scanID));
            }

            // Called outside the try above because ReadSpectrum converts its own EOF into a
            // message that also names the spectrum ID.
            maxPointCount = ReadSpectrum(scanData);
            return maxPointCount;
        }

        /// <summary>
        /// Peeks at the scan type of the record at the reader's current position and leaves the
        /// stream position unchanged.
        /// </summary>
        internal static int ReadScanType(BinaryReader reader)
        {
            // Skips scanID, scanMethodID, timeSegmentID, scanTime and the spectrum count:
            // 4+4+4+8+4 = 24 bytes, the same layout ReadRequiredFields reads.
            int scanTypeOffset = sizeof(Int32) +
                                 sizeof(Int32) +
                                 sizeof(Int32) +
                                 sizeof(Double) +
                                 sizeof(Int32);

            reader.BaseStream.Seek(scanTypeOffset, SeekOrigin.Current);

            int scanType = reader.ReadInt32();

            // Seeks back 24 + 4 = 28 bytes, undoing both the skip and the Int32 just read, so the
            // stream is where it started.
            reader.BaseStream.Seek(-(scanTypeOffset+4), SeekOrigin.Current);

            return scanType;
        }

        /// <summary>
        /// Reads the fixed 52-byte header. The field order must match the file layout, since each
        /// read advances the stream.
        /// </summary>
        protected void ReadRequiredFields(BinaryReader reader)
        {
            scanID = reader.ReadInt32();
            scanMethodID = reader.ReadInt32();
            timeSegmentID = reader.ReadInt32();
            scanTime = reader.ReadDouble();
            // number of spectra currently held in this data structure
            reader.ReadInt32();
            scanType = reader.ReadInt32();
            tic = reader.ReadDouble();

            // skip dependent variable min and max
            reader.ReadDouble();
            reader.ReadDouble();
        }

        /// <summary>
        /// Walks NumSpectraPerScan spectrum entries from the scan reader. For each entry it looks
        /// up the spectrum's format, fetches the matching m/z reader and decodes the points at the
        /// entry's offset. It returns the largest point count seen, or 0 when there are no spectra.
        /// </summary>
        protected int ReadSpectrum(MSScanData scanData)
        {
            BinaryReader reader = scanData.ScanReader;
            // Kept outside the loop so the EOF message can name the spectrum being read; it is
            // still -1 if EOF hits before any ID was read.
            int spectrumID = -1;
            int maxPointCount = 0;
            // The loop count comes from the scan header, not from the per-record spectrum count
            // skipped in ReadRequiredFields.
            int numSpectraPerScan = scanData.ScanHeader.NumSpectraPerScan;
            try
            {
                for (int spectrumIndex = 0; spectrumIndex < numSpectraPerScan; ++spectrumIndex)
                {
                    spectrumID = reader.ReadInt32();
                    // Byte offset of this spectrum's points in the m/z reader's stream; the
                    // decoders seek to it as an absolute position.
                    long pointOffset = reader.ReadInt64();
                    // This Int32 and the four doubles below are consumed but not kept, which moves
                    // the reader to the next 52-byte entry.
                    reader.ReadInt32();
                    int pointCount = reader.ReadInt32();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();

                    // Spectrum IDs are treated as 1-based: ID 1 selects format index 0.
                    SpectrumFormat spectrumFormat = scanData.ScanHeader.GetSpectrumFormat(spectrumID - 1);

                    BinaryReader mzReader = scanData.GetMzReader(spectrumFormat);
                    // With no reader for this format the points are not decoded, but pointCount
                    // still counts toward the returned maximum.
                    if (mzReader != null)
                    {
                        switch (spectrumFormat.XSamplingType)
                        {
                            // Stepped storage holds two m/z values plus the abundances; the other
                            // three sampling types hold explicit m/z and abundance values and
                            // share one decoder.
                            case XSamplingType.Stepped:
                                ReadSteppedMzSequence(spectrumFormat, mzReader, pointOffset, pointCount);
                                break;
                            case XSamplingType.Sparse:
                                ReadMzPoints(spectrumFormat, mzReader, pointOffset, pointCount);
                                break;
                            case XSamplingType.Even:
                                ReadMzPoints(spectrumFormat, mzReader, pointOffset, pointCount);
                                break;
                            case XSamplingType.Padded:
                                ReadMzPoints(spectrumFormat, mzReader, pointOffset, pointCount);
                                break;
                            // Any other sampling type aborts the scan. This exception is not an
                            // EndOfStreamException, so it passes through the catch below
                            // unchanged.
                            default:
                                throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentUICulture,Properties.Resources.Msg_BadSamplingType, spectrumFormat.XSamplingType));
                        }
                    }

                    // The returned value is the largest point count.
                    if (maxPointCount < pointCount)
                    {
                        maxPointCount = pointCount;
                    }
                }
            }
            catch (EndOfStreamException)
            {
                // Covers EOF from the entry fields and from the decoders, including the
                // EndOfStreamException that CheckedByteCount raises when a point block would run
                // past the end of the stream.
                throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentUICulture, Properties.Resources.Msg_EOFInSpectrumRecord, this.scanID, spectrumID));
            }

            return maxPointCount;
        }

        /// <summary>
        /// Decodes pointCount explicit points stored column-wise: all m/z values first, then all
        /// abundances. PointValueFormats[0] gives the m/z type and [1] the abundance type, and the
        /// pair picks the SpectrumData class; for example, double m/z with float abundance gives
        /// SpectrumDataDF, and float m/z accepts only int or float abundance.
        /// </summary>
        private void ReadMzPoints(SpectrumFormat spectrumFormat, BinaryReader mzReader, long offset, int pointCount)
        {
            long currentPosition = mzReader.BaseStream.Position;

            // Seeking by offset minus position from the current position lands at the absolute
            // offset; for example, position 100 and offset 260 seek forward 160.
            if (currentPosition != offset)
            {
                mzReader.BaseStream.Seek(offset - currentPosition, SeekOrigin.Current);
            }

            // Both an m/z format and an abundance format are needed, since index 1 is read below.
            if (spectrumFormat.PointValueFormats.Length <= 1)
            {
                throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentUICulture, Properties.Resources.Msg_TooFewSpectrumFormats, spectrumFormat.PointValueFormats.Length));
            }

            // One and two points are built from individual reads and the scalar or two-element
            // constructors instead of block copies.
            if (pointCount == 1)
            {
                switch (spectrumFormat.PointValueFormats[0].DataType)
                {
                    case DataFileValueDataType.Float:
                        {
                            float mz = mzReader.ReadSingle();
                            switch (spectrumFormat.PointValueFormats[1].DataType)
                            {
                                case DataFileValueDataType.Int:
                                    {
                                        int abundance = mzReader.ReadInt32();
                                        spectrumData = new SpectrumDataFI(mz, abundance);
                                        break;
                                    }
                                case DataFileValueDataType.Float:
                                    {
                                        float abundance = mzReader.ReadSingle();
                                        spectrumData = new SpectrumDataFF(mz, abundance);
                                        break;
                                    }

                                default:
                                    ThrowUnsupportedDataFormat(spectrumFormat.PointValueFormats);
                                    break;
                            }
                            break;
                        }

                    case DataFileValueDataType.Double:
                        {
                            double mz = mzReader.ReadDouble();
                            switch (spectrumFormat.PointValueFormats[1].DataType)
                            {
                                case DataFileValueDataType.Int:
                                    {
                                        int abundance = mzReader.ReadInt32();
                                        spectrumData = new SpectrumDataDI(mz, abundance);
                                        break;
                                    }
                                case DataFileValueDataType.Float:
                                    {
                                        float abundance = mzReader.ReadSingle();
                                        spectrumData = new SpectrumDataDF(mz, abundance);
                                        break;
                                    }
                                case DataFileValueDataType.Double:
                                    {
                                        double abundance = mzReader.ReadDouble();
                                        spectrumData = new SpectrumDataDD(mz, abundance);
                                        break;
                                    }
                                default:
                                    ThrowUnsupportedDataFormat(spectrumFormat.PointValueFormats);
                                    break;
                            }
                            break;
                        }

                    default:
                        throw new ApplicationException(String.Format(System.Globalization.CultureInfo.CurrentUICulture, Properties.Resources.Msg_UnsupportedMzDataType, spectrumFormat.PointValueFormats[0].DataType));
                }
            }
            else
            if (pointCount == 2)
            {
                // Two points are stored as m1, m2, then a1, a2: the same column order as the bulk
                // path.
                switch (spectrumFormat.PointValueFormats[0].DataType)
                {
                    case DataFileValueDataType.Float:
                        {
                            float mz1 = mzReader.ReadSingle();
                            float mz2 = mzReader.ReadSingle();
                            switch (spectrumFormat.PointValueFormats[1].DataType)
                            {
                                case DataFileValueDataType.Int:
                                    {
                                        int abundance1 = mzReader.ReadInt32();
                                        int abundance2 = mzReader.ReadInt32();
                                        spectrumData = new SpectrumDataFI(new float[2] { mz1, mz2 }, new int[2] { abundance1, abundance2 });
                                        break;
                                    }
                                case DataFileValueDataType.Float:
                                    {
                                        float abundance1 = mzReader.ReadSingle();
                                        float abundance2 = mzReader.ReadSingle();
                                        spectrumData = new SpectrumDataFF(new float[2] { mz1, mz2 }, new float[2] { abundance1, abundance2 });
                                        break;
                                    }
                                default:
                                    ThrowUnsupportedDataFormat(spectrumFormat.PointValueFormats);
                                    break;
                            }
                            break;
                        }
                    case DataFileValueDataType.Double:
                        {
                            double mz1 = mzReader.ReadDouble();
                            double mz2 = mzReader.ReadDouble();
                            switch (spectrumFormat.PointValueFormats[1].DataType)
                            {
                                case DataFileValueDataType.Int:
                                    {
                                        int abundance1 = mzReader.ReadInt32();
                                        int abundance2 = mzReader.ReadInt32();
                                        spectrumData = new SpectrumDataDI(new double[2] { mz1, mz2 }, new int[2] { abundance1, abundance2 });
                                        break;
                                    }
                                case DataFileValueDataType.Float:
                                    {
                                        float abundance1 = mzReader.ReadSingle();
                                        float abundance2 = mzReader.ReadSingle();
                                        spectrumData = new SpectrumDataDF(new double[2] { mz1, mz2 }, new float[2] { abundance1, abundance2 });
                                        break;
                                    }
                                case DataFileValueDataType.Double:
                                    {
                                        double abundance1 = mzReader.ReadDouble();
                                        double abundance2 = mzReader.ReadDouble();
                                        spectrumData = new SpectrumDataDD(new double[2] { mz1, mz2 }, new double[2] { abundance1, abundance2 });
                                        break;
                                    }
                                default:
                                    ThrowUnsupportedDataFormat(spectrumFormat.PointValueFormats);
                                    break;
                            }
                            break;
                        }
                    default:
                        throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentUICulture, Properties.Resources.Msg_UnsupportedMzDataType, spectrumFormat.PointValueFormats[0].DataType));
                }
            }
            else
            {
                // All other counts, including 0 and negatives, use bulk reads. CheckedByteCount
                // rejects negative counts and blocks longer than the rest of the stream; for
                // example, 1000 points of 4 bytes need 4000 bytes left.
                int numBytesToRead = CheckedByteCount(mzReader, pointCount, 4);

                switch (spectrumFormat.PointValueFormats[0].DataType)
                {
                    case DataFileValueDataType.Float:
                        {
                            float [] mzArray = new float[pointCount];
                            // BlockCopy moves the raw bytes into the float array; numBytesToRead
                            // equals pointCount × 4, so the array is filled exactly.
                            System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, mzArray, 0, numBytesToRead);
                            // Rechecked against the new stream position; int and float abundances
                            // are both 4 bytes wide.
                            numBytesToRead = CheckedByteCount(mzReader, pointCount, 4);

                            switch (spectrumFormat.PointValueFormats[1].DataType)
                            {
                                case DataFileValueDataType.Int:
                                    {
                                        int[] abundanceArray= new int[pointCount];
                                        System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, abundanceArray, 0, numBytesToRead);
                                        spectrumData = new SpectrumDataFI(mzArray, abundanceArray);
                                        break;
                                    }
                                case DataFileValueDataType.Float:
                                    {
                                        float[] abundanceArray = new float[pointCount];
                                        System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, abundanceArray, 0, numBytesToRead);
                                        spectrumData = new SpectrumDataFF(mzArray, abundanceArray);
                                        break;
                                    }
                                default:
                                    ThrowUnsupportedDataFormat(spectrumFormat.PointValueFormats);
                                    break;
                            }
                            break;
                        }

                    case DataFileValueDataType.Double:
                        {
                            // Double m/z values are 8 bytes each, so the 4-byte count computed
                            // above is replaced before reading.
                            numBytesToRead = CheckedByteCount(mzReader, pointCount, 8);

                            double[] mzArray = new double[pointCount];

                            System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, mzArray, 0, numBytesToRead);

                            switch (spectrumFormat.PointValueFormats[1].DataType)
                            {
                                case DataFileValueDataType.Int:
                                    {
                                        numBytesToRead = CheckedByteCount(mzReader, pointCount, 4);

                                        int[] abundanceArray = new int[pointCount];

                                        System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, abundanceArray, 0, numBytesToRead);
                                        spectrumData = new SpectrumDataDI(mzArray, abundanceArray);
                                        break;
                                    }
                                case DataFileValueDataType.Float:
                                    {
                                        numBytesToRead = CheckedByteCount(mzReader, pointCount, 4);

                                        float[] abundanceArray = new float[pointCount];

                                        System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, abundanceArray, 0, numBytesToRead);
                                        spectrumData = new SpectrumDataDF(mzArray, abundanceArray);
                                        break;
                                    }
                                case DataFileValueDataType.Double:
                                    {
                                        // Double abundances need 8 bytes per point, unlike the int
                                        // and float cases.
                                        numBytesToRead = CheckedByteCount(mzReader, pointCount, 8);

                                        double[] abundanceArray = new double[pointCount];

                                        System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, abundanceArray, 0, numBytesToRead);
                                        spectrumData = new SpectrumDataDD(mzArray, abundanceArray);
                                        break;
                                    }
                                default:
                                    ThrowUnsupportedDataFormat(spectrumFormat.PointValueFormats);
                                    break;
                            }
                            break;
                        }

                    default:
                        throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentUICulture, Properties.Resources.Msg_UnsupportedMzDataType, spectrumFormat.PointValueFormats[0].DataType));
                }
            }
        }

        /// <summary>
        /// Always throws, so the break after each call is never reached. The message names both the
        /// m/z type and the abundance type.
        /// </summary>
        private void ThrowUnsupportedDataFormat(PointValueFormat[] pointValueFormats)
        {
            throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentUICulture, Properties.Resources.Msg_UnsupportedDataTypeCombination, pointValueFormats[0].DataType, pointValueFormats[1].DataType));
        }

        /// <summary>
        /// Returns pointCount × elementSize as an int after checking that the count is non-negative
        /// and the bytes fit in the rest of the stream; otherwise it throws EndOfStreamException.
        /// The product is computed in long so a large count cannot wrap before the comparison. For
        /// example, 500 points × 8 = 4000 bytes are allowed only with at least 4000 bytes between
        /// Position and Length.
        /// </summary>
        private static int CheckedByteCount(BinaryReader reader, int pointCount, int elementSize)
        {
            long byteCount = (long)pointCount * elementSize;
            if (pointCount < 0 || byteCount > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                throw new EndOfStreamException();
            }
            return (int)byteCount;
        }

        /// <summary>
        /// Decodes a stepped spectrum: two m/z values followed by pointCount abundances. The two
        /// values are read as float when PointValueFormats[0] is Float and as double for any other
        /// type.
        /// </summary>
        private void ReadSteppedMzSequence(SpectrumFormat spectrumFormat, BinaryReader mzReader, long offset, int pointCount)
        {
            long currentPosition = mzReader.BaseStream.Position;

            if (currentPosition != offset)
            {
                mzReader.BaseStream.Seek(offset - currentPosition, SeekOrigin.Current);
            }

            double startValue, endValue;
            if (spectrumFormat.PointValueFormats[0].DataType == DataFileValueDataType.Float)
            {
                startValue = mzReader.ReadSingle();
                endValue = mzReader.ReadSingle();
            }
            else
            {
                startValue = mzReader.ReadDouble();
                endValue = mzReader.ReadDouble();
            }

            // The first value read goes to the mz parameter of the abundance readers and the
            // second to their stepSize parameter; the abundance type picks the SteppedSpectrumData
            // class.
            switch (spectrumFormat.PointValueFormats[1].DataType)
            {

                case DataFileValueDataType.Int:
                    ReadAbundanceAsInt(mzReader, startValue, endValue, pointCount);
                    break;
                case DataFileValueDataType.Float:
                    ReadAbundanceAsFloat(mzReader, startValue, endValue, pointCount);
                    break;
                case DataFileValueDataType.Double:
                    ReadAbundanceAsDouble(mzReader, startValue, endValue, pointCount);
                    break;
                default:
                    ThrowUnsupportedDataFormat(spectrumFormat.PointValueFormats);
                    break;
            }
        }

        /// <summary>
        /// Reads pointCount 4-byte ints as one block sized by CheckedByteCount and stores them with
        /// the two m/z values.
        /// </summary>
        private void ReadAbundanceAsInt(BinaryReader mzReader, double mz, double stepSize, int pointCount)
        {
            int numBytesToRead = CheckedByteCount(mzReader, pointCount, 4);
            int[] abundanceArray = new int[pointCount];
            System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, abundanceArray, 0, numBytesToRead);

            spectrumData = new SteppedSpectrumDataInt(mz, stepSize, abundanceArray);
        }

        /// <summary>
        /// Same as the int reader, but with 4-byte floats.
        /// </summary>
        private void ReadAbundanceAsFloat(BinaryReader mzReader, double mz, double stepSize, int pointCount)
        {
            int numBytesToRead = CheckedByteCount(mzReader, pointCount, 4);
            float[] abundanceArray = new float[pointCount];
            System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, abundanceArray, 0, numBytesToRead);

            spectrumData = new SteppedSpectrumDataFloat(mz, stepSize, abundanceArray);
        }

        /// <summary>
        /// Same block read with 8 bytes per abundance.
        /// </summary>
        private void ReadAbundanceAsDouble(BinaryReader mzReader, double mz, double stepSize, int pointCount)
        {
            int numBytesToRead = CheckedByteCount(mzReader, pointCount, 8);
            double[] abundanceArray = new double[pointCount];
            System.Buffer.BlockCopy(mzReader.ReadBytes(numBytesToRead), 0, abundanceArray, 0, numBytesToRead);

            spectrumData = new SteppedSpectrumDataDouble(mz, stepSize, abundanceArray);
        }

    }

    /// <summary>
    /// MS/MS scan record that adds polarity, fragmentor, collision energy and m/z of interest from
    /// the optional fields. It filters by m/z of interest and writes these values into indexed
    /// data.
    /// </summary>
    internal class MsMsScanRecord : ScanRecord
    {
        /// <summary>
        /// Raw integer read from the file; it is cast to the IonPolarity enum only in
        /// ConvertToIndexedData.
        /// </summary>
        private int ionPolarity;
        private double fragmentor;
        private double collisionEnergy;
        private double mzOfInterest;

        internal MsMsScanRecord()
            : base()
        { }

        internal MsMsScanRecord(int capacity)
            : base(capacity)
        { }

        internal override int IonPolarity
        {
            get { return ionPolarity; }
        }

        internal double Fragmentor
        {
            get { return fragmentor; }
        }

        internal double CollisionEnergy
        {
            get { return collisionEnergy; }
        }

        internal double MzOfInterest
        {
            get { return mzOfInterest; }
        }

        /// <summary>
        /// Reads a fixed profile-field layout of four ints, seven doubles and two ints, 80 bytes in
        /// all, keeping the cycle number, polarity and m/z of interest.
        /// </summary>
        private void ReadProfileFields_V1(BinaryReader reader)
        {
            cycleNumber = reader.ReadInt32();

            // skip status
            reader.ReadInt32();
            
            // skip iontype
            reader.ReadInt32();

            ionPolarity = reader.ReadInt32();
            
            // skip abundance limit
            reader.ReadDouble();
           
            // skip period
            reader.ReadDouble();

            mzOfInterest = reader.ReadDouble();
            
            // skip measured mass min
            reader.ReadDouble();
            
            // skip measured mass max
            reader.ReadDouble();
            
            // skip threshold
            reader.ReadDouble();

            // This unnamed double and the two ints after it are consumed to advance past the rest
            // of the block.
            reader.ReadDouble();
           
            reader.ReadInt32();
            reader.ReadInt32();
        }


        /// <summary>
        /// Fixed peak-field layout of three ints and four doubles, 44 bytes. Unlike the profile
        /// layout it has no cycle number, so cycleNumber keeps its value.
        /// </summary>
        private void ReadPeakFields_V1(BinaryReader reader)
        {

            // skip status
            reader.ReadInt32();

            // skip iontype
            reader.ReadInt32();

            ionPolarity = reader.ReadInt32();

            // skip abundance limit
            reader.ReadDouble();

            // skip threshold
            reader.ReadDouble();

            mzOfInterest = reader.ReadDouble();

            // skip cycle time 
            reader.ReadDouble();
        }


        /// <summary>
        /// Reads the optional fields in the order the scan record schema lists them. It stores
        /// cycle number, polarity, fragmentor, collision energy and m/z of interest, and reads the
        /// rest only to advance the stream. Each case must consume the field's exact width (Int32,
        /// Double, Single or Int64), or every later field and the spectrum entries would be
        /// misaligned.
        /// </summary>
        protected override void ReadOptionalFields(MSScanData scanData)
        {
            BinaryReader reader = scanData.ScanReader;

            foreach (ScanRecordField scanRecordField in scanData.ScanRecordSchema.Fields)
            {
                switch (scanRecordField)
                {
                    case ScanRecordField.CalibrationID:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.CycleNumber:
                        cycleNumber = reader.ReadInt32();
                        break;
                    case ScanRecordField.Status:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.IonMode:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.IonPolarity:
                        ionPolarity = reader.ReadInt32();
                        break;
                    case ScanRecordField.Fragmentor:
                        fragmentor = reader.ReadDouble();
                        break;
                    case ScanRecordField.CollisionEnergy:
                        collisionEnergy = reader.ReadDouble();
                        break;
                    case ScanRecordField.MzOfInterest:
                        mzOfInterest = reader.ReadDouble();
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
                    case ScanRecordField.DDScanID:
                        reader.ReadInt32();
                        break;
                    case ScanRecordField.DDScanParamMz:
                        reader.ReadDouble();
                        break;
                    case ScanRecordField.ChromScaleFactor:
                        // The chromatogram scale factor is a 4-byte single.
                        reader.ReadSingle();
                        break;
                    case ScanRecordField.MassCalOffset:
                        // Both offset fields are 8-byte integers.
                        reader.ReadInt64();
                        break;
                    case ScanRecordField.ActualsOffset:
                        reader.ReadInt64();
                        break;
                    case ScanRecordField.NumOfActualsPerScan:
                        reader.ReadInt32();
                        break;
                }
            }
        }

        /// <summary>
        /// Accepts the scan when its m/z of interest lies in the filter's MzOfInterestFilter; no
        /// other filter setting is read here.
        /// </summary>
        internal override bool IsAcceptedBy(ChromatogramFilter filter)
        {
            return filter.MzOfInterestFilter.Contains(mzOfInterest);
        }

        /// <summary>
        /// Same test as the chromatogram overload.
        /// </summary>
        internal override bool IsAcceptedBy(SpectrumFilter filter)
        {
            return filter.MzOfInterestFilter.Contains(mzOfInterest);
        }

        /// <summary>
        /// Copies the header values into the shared dataPt and adds it as a TIC point, then lets
        /// the spectrum add its points using the same dataPt. It relies on Load having set
        /// SpectrumData.
        /// </summary>
        internal override void ConvertToIndexedData(IndexedData.MSDataTree indexedData, IndexedData.MSDataPoint dataPt)
        {
            // The integer scan type and polarity are cast directly, so the enum values are taken
            // as the file's integer codes.
            dataPt.ScanType = (MSScanType)ScanType;
            dataPt.Polarity = (IonPolarity)ionPolarity;
            dataPt.RetentionTime = ScanTime;
            dataPt.CycleNumber = cycleNumber;
            dataPt.TimeSegmentNumber = TimeSegmentID;
            dataPt.CollisionEnergy = collisionEnergy;
            dataPt.FragmentorVoltage = fragmentor;
            dataPt.SelectedMz = mzOfInterest;
            // TIC is narrowed from double to float for the abundance field.
            dataPt.Abundance = (float)TIC;
            
            // Add the header to the indexed data file
            indexedData.AddTICPoint(dataPt);

            // Add the spectrum to the indexed data file
            SpectrumData.ConvertToIndexedData(indexedData, dataPt);
            
        }

    }
}
