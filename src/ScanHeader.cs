using System;
using System.IO;
using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// The ScanHeader class holds the processed header of a .msscan.bin file. A .msscan.bin file consists of a
  /// header, followed by a padding area and then by the scan records. This class holds the data from the
  /// header along with some derived values (avoids needless calculations during file reads).
  /// </summary>
  class ScanHeader
  {
    #region constants
    /// <summary>
    /// 4 bytes fileTypeCode
    /// 64 bytes checksum
    /// 24 bytes fileVersion, deviceType, numSpectraPerScan, numSpectrumFormats, scanRecordPadding, scanRecordOffset
    /// </summary>
    const int NUM_CHECKSUM_BYTES = 64;
    /// <summary>
    /// 92 = 4 (type code) + 64 (checksum) + 6 × 4-byte ints (24). This excludes the SpectrumFormat
    /// descriptors that follow the header.
    /// </summary>
    internal const int SIZE_IN_BYTES = 92;
    #endregion

    #region private fields
    /// <summary>
    /// See comment on the FileType property
    /// </summary>
    int fileTypeCode;
    /// <summary>
    /// 64 bytes long checksum
    /// </summary>
    byte[] checkSum;
    /// <summary>
    /// See comment in FileVersion property.
    /// </summary>
    int fileVersion;
    /// <summary>
    /// See comment on the DeviceType property. 
    /// </summary>
    int deviceType;
    /// <summary>
    /// number of spectra per scan record field stored in the scan file. e.g. masshunter
    /// can store more than one spectra in each scan record, due to the different instrument control requirement.
    /// </summary>
    int numSpectraPerScan;
    /// <summary>
    /// The number of SpectrumFormat descriptor structures in the header
    /// </summary>
    int numSpectrumFormats;
    /// <summary>
    /// Size of the header
    /// </summary>
    int scanRecordPadding;
    /// <summary>
    /// Byte offset in the file where the scan records can be found.
    /// </summary>
    int scanRecordOffset;
    /// <summary>
    /// Spectrum format info
    /// </summary>
    List<SpectrumFormat> spectrumFormats;

    #endregion

    #region derived public properties
    /// <summary>
    /// The FileType derived from the fileTypeCode
    /// </summary>
    FileType fileType;
    #endregion


    #region public properties
    /// <summary>
    /// File type - should be the enum value Agilent.MassSpectrometry.DataAnalysis.FileType.MSScanFile
    /// </summary>
    internal FileType FileType
    {
      get { return fileType; }
    }

    /// <summary>
    /// 64-byte check byte sequence.
    /// </summary>
    internal byte[] CheckSum
    {
      get
      {
        // A copy, so callers cannot alter the stored checksum. If ReadBytes hit the end of the
        // stream and returned fewer than 64 bytes, this copy throws ArgumentException.
        byte[] copy = new byte[NUM_CHECKSUM_BYTES];
        System.Array.Copy(checkSum, copy, NUM_CHECKSUM_BYTES);
        return copy;
      }
    }

    /// <summary>
    /// Used for checking file-schema compatibilities
    /// </summary>
    internal int FileVersion
    {
      get { return fileVersion; }
    }

    /// <summary>
    /// The DeviceType enumeration value indicates the source device that generated this data file
    /// </summary>
    internal int DeviceType
    {
      get { return deviceType; }
    }

    /// <summary>
    /// How many records of spectrum does this scan record includes.
    /// Indicates the instrument control parameter -- with high-speed instruments we can have multiple spectra per scan.
    /// </summary>
    internal int NumSpectraPerScan
    {
      get { return numSpectraPerScan; }
    }

    /// <summary>
    /// How many spectum formats (simple x, scalar y pairs) are included.
    /// </summary>
    internal int NumSpectrumFormats
    {
      get { return numSpectrumFormats; }
    }

    /// <summary>
    /// Gives a reader an indication of how long the Header is (offset index of scanRecords)
    /// </summary>
    internal int ScanRecordPadding
    {
      get { return scanRecordPadding; }
    }

    /// <summary>
    /// Gives reader where the scanRecordPadding is, more identifying information
    /// than scanRecordPadding
    /// </summary>
    internal int ScanRecordOffset
    {
      get { return scanRecordOffset; }
    }
    #endregion

    /// <summary>
    /// Initializes data members to their default values
    /// </summary>
    internal ScanHeader()
    {
      checkSum = new byte[NUM_CHECKSUM_BYTES];
    }

    /// <summary>
    /// Seeks to 0 itself, so the caller's stream position does not matter. On return, the stream
    /// sits at scanRecordOffset, ready for the first scan record. Ints are read little-endian, and
    /// a short file throws EndOfStreamException.
    /// </summary>
    internal void Read(BinaryReader reader)
    {
      // ensure the reader is at the beginning of the file
      reader.BaseStream.Seek(0, SeekOrigin.Begin);

      fileTypeCode = reader.ReadInt32(); // file type ( 4  bytes, offset 0)
      checkSum = reader.ReadBytes(NUM_CHECKSUM_BYTES);  // ( 64 bytes, offset 4)
      fileVersion = reader.ReadInt32(); // ( 4  bytes, offset 68)
      deviceType = reader.ReadInt32(); // ( 4  bytes, offset 72)
      numSpectraPerScan = reader.ReadInt32(); // ( 4  bytes, offset 76)
      numSpectrumFormats = reader.ReadInt32(); // ( 4  bytes, offset 80)
      scanRecordPadding = reader.ReadInt32(); // ( 4  bytes, offset 84)
      scanRecordOffset = reader.ReadInt32(); // ( 4  bytes, offset 88)

      // A negative count makes the List constructor throw ArgumentOutOfRangeException.
      spectrumFormats = new List<SpectrumFormat>(numSpectrumFormats);
      for (int i = 0; i < numSpectrumFormats; i++)
      {
        SpectrumFormat sf = new SpectrumFormat();
        sf.Read(reader);
        spectrumFormats.Add(sf);
      }
      // Runs before the offset check, so a file with zero spectrum formats fails here first.
      this.InitDerivedFields();
      
      // verify that the binary reader is at the correct location
      long location = reader.BaseStream.Position;
      // Only overrunning the offset is an error. A position short of it is allowed, and the Seek
      // below skips the gap. If the formats end at 150 and scanRecordOffset is 512, bytes 150 to
      // 511 are skipped.
      if (location > scanRecordOffset)
      {
        throw new ApplicationException(string.Format(
          System.Globalization.CultureInfo.CurrentUICulture, Properties.Resources.Msg_BadScanRecordOffset,
            location, scanRecordOffset));
      }

      // place the reader at the correct location (and creating padding if needed)
      reader.BaseStream.Seek(scanRecordOffset, SeekOrigin.Begin);
    }

    /// <summary>
    /// Initialize derived field values
    /// </summary>
    void InitDerivedFields()
    {
      // The cast does no validation. An unknown code becomes an undefined FileType value rather
      // than an error.
      fileType = (FileType)fileTypeCode;

      if (spectrumFormats.Count == 0)
      {
        throw new ApplicationException(Properties.Resources.Msg_NoSpectrumFormatsFound);
      }
    }

    /// <summary>
    /// Only List's own bounds check applies: index must be from 0 to NumSpectrumFormats - 1.
    /// </summary>
    internal SpectrumFormat GetSpectrumFormat(int index)
    {
      return spectrumFormats[index];
    }
  }
}
