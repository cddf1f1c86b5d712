/*
 * Builds throwaway acquisition data folders for the tests. Scans are collected as TestScan objects
 * through Add or the Scans list, and Write turns them into a scan schema, a scan record file and a
 * point file in one pass over two memory streams. Each record holds the byte offset and length of
 * its points, taken from the point stream's position before and after that scan's points are
 * written. The other Write methods each produce one independent file set (time segments, contents,
 * devices, detector signals, detector spectra) in the AcqData folder that the constructor creates.
 * They may run in any order, but must run before the folder is opened to be seen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
  /// <summary>
  /// One scan to write: its record fields and its points (m/z ascending).
  /// </summary>
  public class TestScan
  {
    /// <summary>
    /// Record fields default to method 1, segment 1, and a full scan in positive mode; tests set
    /// Cycle, SegmentId or Fragmentor through the Scans list after Add.
    /// </summary>
    public int MethodId = 1;
    public int SegmentId = 1;
    public int Cycle;
    public double Time;
    public MSScanType Type = MSScanType.Scan;
    public IonPolarity Polarity = IonPolarity.Positive;
    public double MzOfInterest;
    public double CollisionEnergy;
    public double Fragmentor;
    /// <summary>
    /// Mz and Abundance are parallel. The point file gets every m/z (or only the first two, in
    /// profile mode) and every abundance, and the record's point count is Abundance.Length.
    /// </summary>
    public double[] Mz = new double[0];
    public float[] Abundance = new float[0];

    /// <summary>
    /// Float sum of all abundances, written as the record's TIC; for abundances 20 and 5 it is 25.
    /// </summary>
    public double Tic
    {
      get { return this.Abundance.Sum(); }
    }
  }

  /// <summary>
  /// One detector signal to write into a .cd/.cg pair: x as start and step, or as a float array.
  /// </summary>
  public class TestSignal
  {
    /// <summary>
    /// Name is written twice to the directory: once as the name, and once with " signal" appended
    /// as the description.
    /// </summary>
    public string Name;
    /// <summary>
    /// When written as start and step, X needs at least two values. Only X[0] and X[1] - X[0] are
    /// kept, so the points must be evenly spaced, and the point count comes from Y.
    /// </summary>
    public double[] X;
    public float[] Y;
    public bool XAsFloatArray;
    /// <summary>
    /// Y values are divided by YScale before storing, and YScale goes into the y format; with
    /// YScale 2, a value of 4 is stored as 2 and read back as 4.
    /// </summary>
    public double YScale = 1;
    public XSamplingType Sampling = XSamplingType.TimeInterval;
  }

  /// <summary>
  /// Writes small acquisition data directories (a folder with AcqData/ inside) as the library's
  /// readers read them.
  /// </summary>
  public class AcqDataWriter
  {
    /// <summary>
    /// Default for FileTypeCode, the first int of MSScan.bin.
    /// </summary>
    public const int MSScanFileCode = (int)FileType.MSScanFile;

    /// <summary>
    /// Path of the .d folder itself, not its AcqData subfolder; Write returns it.
    /// </summary>
    public readonly string Directory;
    public List<TestScan> Scans = new List<TestScan>();
    /// <summary>Stepped profile spectra in MSProfile.bin instead of peaks in MSPeak.bin.</summary>
    public bool Profile;
    /// <summary>
    /// When set, each record carries scan.Cycle right after its three double fields, and the schema
    /// lists CycleNumber second.
    /// </summary>
    public bool WithCycleNumber;
    /// <summary>Fields written after the cycle number in every record, each with its value (int, float or double).</summary>
    public List<(string Name, object Value)> ExtraFields = new List<(string, object)>();
    /// <summary>
    /// A test can set another code here before Write.
    /// </summary>
    public int FileTypeCode = MSScanFileCode;
    public DeviceType MSDevice = DeviceType.TandemQuadrupole;

    public AcqDataWriter(string name = "Run.d")
    {
      // A fresh GUID folder under the temp path keeps runs apart, while the last component stays
      // the given name; chromatogram titles end with it, as in Run.d.
      this.Directory = Path.Combine(Path.GetTempPath(), "acq-" + Guid.NewGuid().ToString("N"), name);
      // AcqData is made here so the other Write methods can be called before Write.
      System.IO.Directory.CreateDirectory(this.AcqData);
    }

    public string AcqData
    {
      get { return Path.Combine(this.Directory, "AcqData"); }
    }

    /// <summary>
    /// Returns the writer itself so scans can be chained; scan IDs are assigned by list position
    /// when Write runs.
    /// </summary>
    public AcqDataWriter Add(double time, double[] mz, float[] abundance, MSScanType type = MSScanType.Scan,
      IonPolarity polarity = IonPolarity.Positive, int methodId = 1, double mzOfInterest = 0, double collisionEnergy = 0)
    {
      this.Scans.Add(new TestScan
      {
        Time = time, Mz = mz, Abundance = abundance, Type = type, Polarity = polarity,
        MethodId = methodId, MzOfInterest = mzOfInterest, CollisionEnergy = collisionEnergy
      });
      return this;
    }

    /// <summary>
    /// Writes MSScan.bin, MSScan.xsd and MSPeak.bin or MSProfile.bin; returns the data directory.
    /// </summary>
    public string Write()
    {
      // Every schema field is typed xs:int, whatever is written for it in the record.
      List<string> fields = new List<string> { "ScanID", "IonPolarity", "MzOfInterest", "CollisionEnergy", "Fragmentor" };
      if (this.WithCycleNumber)
      {
        fields.Insert(1, "CycleNumber");
      }
      // Extra fields go after CycleNumber when present, otherwise right after ScanID, matching
      // where the record loop writes them.
      fields.InsertRange(this.WithCycleNumber ? 2 : 1, this.ExtraFields.Select(f => f.Name));
      File.WriteAllText(Path.Combine(this.AcqData, "MSScan.xsd"),
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "  <xs:complexType name=\"ScanRecordType\">\n    <xs:sequence>\n" +
        string.Concat(fields.Select(f => "      <xs:element name=\"" + f + "\" type=\"xs:int\"/>\n")) +
        "    </xs:sequence>\n  </xs:complexType>\n</xs:schema>\n");

      // The point file begins with an int 0 and 64 zero bytes, so the first scan's points start at
      // offset 68.
      MemoryStream points = new MemoryStream();
      BinaryWriter pw = new BinaryWriter(points);
      pw.Write(0);
      pw.Write(new byte[64]);

      MemoryStream scans = new MemoryStream();
      BinaryWriter sw = new BinaryWriter(scans);
      // Header length: 92 bytes of type code, 64 bytes and six ints; 20 bytes of five format ints;
      // and 24 bytes for each of the two point formats, giving 160. It is written as the sixth
      // header int, and records start right there.
      const int recordOffset = 92 + 20 + 2 * 24;
      sw.Write(this.FileTypeCode);
      sw.Write(new byte[64]);
      foreach (int value in new[] { 1, (int)this.MSDevice, 1, 1, 0, recordOffset })
      {
        sw.Write(value);
      }
      // One spectrum format: m/z as doubles, abundances as floats.
      sw.Write(1);
      // Profile mode marks the spectra as profile with stepped x, otherwise as peaks with sparse
      // x. This must agree with the point layout written below and with the file name chosen at
      // the end.
      sw.Write((int)(this.Profile ? MSStorageMode.ProfileOnly : MSStorageMode.PeakOnly));
      sw.Write(0);
      sw.Write((int)(this.Profile ? XSamplingType.Stepped : XSamplingType.Sparse));
      sw.Write(2);
      // Point format 1 describes m/z as doubles and format 2 abundances as floats, both with scale
      // 1.
      WritePointFormat(sw, 1, DataFileValueDataType.Double, 0);
      WritePointFormat(sw, 2, DataFileValueDataType.Float, 0);

      for (int i = 0; i < this.Scans.Count; i++)
      {
        TestScan scan = this.Scans[i];
        // Scan IDs start at 1 and follow the list order.
        sw.Write(i + 1);
        sw.Write(scan.MethodId);
        sw.Write(scan.SegmentId);
        sw.Write(scan.Time);
        sw.Write(1);
        sw.Write((int)scan.Type);
        // Tic is a float, so this writes four bytes.
        sw.Write(scan.Tic);
        sw.Write(0d);
        sw.Write(0d);
        if (this.WithCycleNumber)
        {
          sw.Write(scan.Cycle);
        }
        // The dynamic cast picks the BinaryWriter overload by the value's runtime type, so an int
        // or float takes four bytes and a double eight.
        this.ExtraFields.ForEach(f => sw.Write((dynamic)f.Value));
        sw.Write((int)scan.Polarity);
        sw.Write(scan.MzOfInterest);
        sw.Write(scan.CollisionEnergy);
        sw.Write(scan.Fragmentor);

        // Offset of this scan's first point in the point file; the record stores it together with
        // the byte length written since.
        long offset = points.Position;
        if (this.Profile)
        {
          // Profile points store only the first m/z and the step to the second, then the
          // abundances, so a profile scan needs at least two m/z values; for m/z 100, 101, 102,
          // 103 this writes 100 and 1.
          pw.Write(scan.Mz[0]);
          pw.Write(scan.Mz[1] - scan.Mz[0]);
        }
        else
        {
          Array.ForEach(scan.Mz, pw.Write);
        }
        Array.ForEach(scan.Abundance, pw.Write);
        sw.Write(1);
        sw.Write(offset);
        // Byte length: for two peaks, 2 × 8 + 2 × 4 = 24; for a profile scan with four points, 16
        // + 16 = 32.
        sw.Write((int)(points.Position - offset));
        sw.Write(scan.Abundance.Length);
        for (int k = 0; k < 4; k++)
        {
          sw.Write(0d);
        }
      }
      File.WriteAllBytes(Path.Combine(this.AcqData, "MSScan.bin"), scans.ToArray());
      // Only one point file is written, so a profile run leaves any MSPeak.bin already in the
      // folder untouched.
      File.WriteAllBytes(Path.Combine(this.AcqData, this.Profile ? "MSProfile.bin" : "MSPeak.bin"), points.ToArray());
      return this.Directory;
    }

    /// <summary>
    /// 24 bytes: the id, an int 1, a scale of 1.0, the value type and the storage scheme.
    /// </summary>
    private static void WritePointFormat(BinaryWriter writer, int id, DataFileValueDataType type, int scheme)
    {
      writer.Write(id);
      writer.Write(1);
      writer.Write(1d);
      writer.Write((int)type);
      writer.Write(scheme);
    }

    /// <summary>MSTS.xml with one segment a pair of start and end times.</summary>
    public void WriteTimeSegments(params double[] startsAndEnds)
    {
      StringBuilder sb = new StringBuilder("<TimeSegments>");
      // Values are taken in pairs and segments numbered from 1; an odd count makes the last pair
      // read past the array and throw.
      for (int i = 0; i < startsAndEnds.Length; i += 2)
      {
        // Invariant culture keeps 2.5 written with a period, whatever the machine's culture.
        sb.AppendFormat(CultureInfo.InvariantCulture,
          "<TimeSegment TimeSegmentID=\"{0}\"><StartTime>{1}</StartTime><EndTime>{2}</EndTime></TimeSegment>",
          i / 2 + 1, startsAndEnds[i], startsAndEnds[i + 1]);
      }
      File.WriteAllText(Path.Combine(this.AcqData, "MSTS.xml"), sb.Append("</TimeSegments>").ToString());
    }

    public void WriteContents(string instrumentName, string instrumentType, string chromatographyType)
    {
      File.WriteAllText(Path.Combine(this.AcqData, "Contents.xml"),
        "<Contents><InstrumentName>" + instrumentName + "</InstrumentName><InstrumentType>" + instrumentType +
        "</InstrumentType><ChromatographyType>" + chromatographyType + "</ChromatographyType></Contents>");
    }

    /// <summary>Devices.xml with one device a name, ordinal number and type.</summary>
    public void WriteDevices(params (string Name, int Ordinal, DeviceType Type)[] devices)
    {
      StringBuilder sb = new StringBuilder("<Devices>");
      for (int i = 0; i < devices.Length; i++)
      {
        // DeviceID is the 1-based position in the list, and the model number reuses it; tests look
        // devices up by name plus ordinal, such as VWD1.
        sb.AppendFormat("<Device DeviceID=\"{0}\"><Name>{1}</Name><ModelNumber>G{0}</ModelNumber><OrdinalNumber>{2}</OrdinalNumber>" +
          "<Type>{3}</Type><StoredDataType>1</StoredDataType></Device>", i + 1, devices[i].Name, devices[i].Ordinal, (int)devices[i].Type);
      }
      File.WriteAllText(Path.Combine(this.AcqData, "Devices.xml"), sb.Append("</Devices>").ToString());
    }

    /// <summary>The device's .cd signal directory and .cg signal data.</summary>
    public void WriteSignals(string deviceKey, params TestSignal[] signals)
    {
      MemoryStream data = new MemoryStream();
      BinaryWriter dw = new BinaryWriter(data);
      MemoryStream dir = new MemoryStream();
      // StartDirectory writes the shared directory header; the signal count follows it.
      BinaryWriter cw = StartDirectory(dir);
      cw.Write(signals.Length);
      foreach (TestSignal signal in signals)
      {
        // Each signal's data is appended to one .cg stream, and its start offset goes into the
        // directory entry.
        long offset = data.Position;
        if (signal.XAsFloatArray)
        {
          Array.ForEach(signal.X, x => dw.Write((float)x));
        }
        else
        {
          dw.Write(signal.X[0]);
          dw.Write(signal.X[1] - signal.X[0]);
        }
        Array.ForEach(signal.Y, y => dw.Write((float)(y / signal.YScale)));
        cw.Write(signal.Name);
        cw.Write(signal.Name + " signal");
        cw.Write(0);
        cw.Write(offset);
        // The stored count is Y.Length, even for stepped x where only two x values are written.
        cw.Write(signal.Y.Length);
        cw.Write((int)signal.Sampling);
        cw.Write(2);
        // The x format is either 32-bit floats stored as an array, or 64-bit start and step; the y
        // format carries YScale so readers can undo the division above.
        WriteSignalFormat(cw, 1, 1, signal.XAsFloatArray ? DataFileValueDataType.Float32Bit : DataFileValueDataType.Float64Bit,
          signal.XAsFloatArray ? PointValueStorageScheme.XArray : PointValueStorageScheme.XStartDeltaX);
        WriteSignalFormat(cw, 2, signal.YScale, DataFileValueDataType.Float32Bit, PointValueStorageScheme.YArray);
      }
      File.WriteAllBytes(Path.Combine(this.AcqData, deviceKey + ".cd"), dir.ToArray());
      File.WriteAllBytes(Path.Combine(this.AcqData, deviceKey + ".cg"), data.ToArray());
    }

    /// <summary>A device directory file starts with a type code, 64 checksum bytes and two ints of 1.</summary>
    private static BinaryWriter StartDirectory(MemoryStream stream)
    {
      BinaryWriter writer = new BinaryWriter(stream);
      writer.Write(0);
      writer.Write(new byte[64]);
      writer.Write(1);
      writer.Write(1);
      return writer;
    }

    private static void WriteSignalFormat(BinaryWriter writer, int id, double scale, DataFileValueDataType type, PointValueStorageScheme scheme)
    {
      writer.Write(id);
      writer.Write((int)DataValueType.Double);
      writer.Write(scale);
      writer.Write((int)type);
      writer.Write((int)scheme);
    }

    /// <summary>
    /// The device's .sd spectrum directory and .sp spectrum data: one spectrum a scan time, x as
    /// doubles and y as floats. A point count above zero is written in place of the real one.
    /// </summary>
    public void WriteSpectra(string deviceKey, double[] scanTimes, double[][] x, float[][] y, int formatCount = 1, int pointCount = 0)
    {
      MemoryStream data = new MemoryStream();
      BinaryWriter dw = new BinaryWriter(data);
      MemoryStream dir = new MemoryStream();
      BinaryWriter sw = StartDirectory(dir);
      // After the shared start come an int 0, the spectrum count, two zero doubles, then the
      // format count (which tests vary) and the format block.
      sw.Write(0);
      sw.Write(scanTimes.Length);
      sw.Write(0d);
      sw.Write(0d);
      sw.Write(formatCount);
      sw.Write(1);
      sw.Write((int)XSamplingType.Sparse);
      sw.Write(2);
      WriteSignalFormat(sw, 1, 1, DataFileValueDataType.Float64Bit, PointValueStorageScheme.XArray);
      WriteSignalFormat(sw, 2, 1, DataFileValueDataType.Float32Bit, PointValueStorageScheme.YArray);
      // x[i] and y[i] are written back to back, so both arrays of a spectrum should be the same
      // length; that length is also the default point count.
      for (int i = 0; i < scanTimes.Length; i++)
      {
        long offset = data.Position;
        Array.ForEach(x[i], dw.Write);
        Array.ForEach(y[i], dw.Write);
        sw.Write(i + 1);
        sw.Write(scanTimes[i]);
        // The y sum is written as a double here, unlike the float TIC in MSScan.bin.
        sw.Write((double)y[i].Sum());
        sw.Write(0d);
        sw.Write(1);
        sw.Write(offset);
        sw.Write((int)(data.Position - offset));
        // A positive pointCount replaces the real count, letting tests state a count that doesn't
        // match the stored bytes.
        sw.Write(pointCount > 0 ? pointCount : x[i].Length);
        for (int k = 0; k < 4; k++)
        {
          sw.Write(0d);
        }
      }
      File.WriteAllBytes(Path.Combine(this.AcqData, deviceKey + ".sd"), dir.ToArray());
      File.WriteAllBytes(Path.Combine(this.AcqData, deviceKey + ".sp"), data.ToArray());
    }
  }
}
