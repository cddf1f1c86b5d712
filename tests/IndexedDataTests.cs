/*
 * Tests the conversion of a run into MSTree2.bin, and the readers for Devices.xml and for detector
 * signal and spectrum files. WithDetector builds a run with two full scans, a contents file, a
 * mass spectrometer and a VWD device, one VWD signal and one VWD spectrum. The conversion test
 * then reads the tree back field by field with a BinaryReader, using AssertHeader and AssertScan
 * for the repeated parts, and ends by checking that no bytes remain. The remaining tests cover
 * listing devices, reading signals in both x layouts, the overwrite rule for an existing tree, and
 * the errors raised for malformed device, signal and spectrum files.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
  public class IndexedDataTests
  {
    /// <summary>
    /// One spectrum at time 0.2 with two points, shared by the tree and error tests.
    /// </summary>
    private static readonly double[] SpectrumTimes = { 0.2 };
    private static readonly double[][] SpectrumX = { new[] { 200d, 210d } };
    private static readonly float[][] SpectrumY = { new[] { 5f, 6f } };

    private static AcqDataWriter WithDetector()
    {
      AcqDataWriter writer = new AcqDataWriter()
        .Add(1, new[] { 100d, 101d }, new[] { 1f, 2f })
        .Add(2, new[] { 102d }, new[] { 3f }, polarity: IonPolarity.Negative);
      writer.WriteContents("Bench QTOF", "QTOF", "GC");
      writer.WriteDevices(("QTOF", 1, DeviceType.QuadrupoleTimeOfFlight), ("VWD", 1, DeviceType.VariableWavelengthDetector));
      // YScale 0.5 stores y as 2, 4, 6; the tree is expected to hold the original 1, 2, 3.
      writer.WriteSignals("VWD1", new TestSignal { Name = "A", X = new[] { 0, 0.5, 1 }, Y = new[] { 1f, 2f, 3f }, YScale = 0.5 });
      writer.WriteSpectra("VWD1", SpectrumTimes, SpectrumX, SpectrumY);
      return writer;
    }

    /// <summary>
    /// Checks a header that the tree holds twice, ahead of the scans and ahead of the signals: an
    /// int 3, the instrument name and separation from Contents.xml, and two true flags.
    /// </summary>
    private static void AssertHeader(BinaryReader reader)
    {
      Assert.Equal(3, reader.ReadInt32());
      Assert.Equal("Bench QTOF", reader.ReadString());
      Assert.Equal((int)SeparationTechnique.GC, reader.ReadInt32());
      Assert.True(reader.ReadBoolean());
      Assert.True(reader.ReadBoolean());
    }

    /// <summary>
    /// Reads one scan entry: scan type, polarity, time, cycle, an int 1, three zero doubles, the
    /// TIC as a float, a true flag, the point count, and the m/z and abundance pairs, given here
    /// flattened as m/z, abundance, m/z, abundance.
    /// </summary>
    private static void AssertScan(BinaryReader reader, IonPolarity polarity, double time, int cycle, float tic, params double[] mzAndAbundance)
    {
      Assert.Equal((int)MSScanType.Scan, reader.ReadInt32());
      Assert.Equal((int)polarity, reader.ReadInt32());
      Assert.Equal(time, reader.ReadDouble());
      Assert.Equal(cycle, reader.ReadInt32());
      Assert.Equal(1, reader.ReadInt32());
      Assert.Equal(new[] { 0d, 0d, 0d }, new[] { reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble() });
      Assert.Equal(tic, reader.ReadSingle());
      Assert.True(reader.ReadBoolean());
      Assert.Equal(mzAndAbundance.Length / 2, reader.ReadInt32());
      for (int i = 0; i < mzAndAbundance.Length; i += 2)
      {
        Assert.Equal(mzAndAbundance[i], reader.ReadDouble());
        Assert.Equal((float)mzAndAbundance[i + 1], reader.ReadSingle());
      }
    }

    /// <summary>
    /// Makes the files read-only while the action runs: the mode bits, and the immutable attribute
    /// where chattr can set it, since the bits don't stop root.
    /// </summary>
    private static void WhileReadOnly(string[] files, Action action)
    {
      // The ReadOnly attribute stays set afterwards; only the immutable flag is cleared.
      Array.ForEach(files, file => File.SetAttributes(file, FileAttributes.ReadOnly));
      Chattr("+i", files);
      try
      {
        action();
      }
      finally
      {
        // Clearing runs even when the action throws, so the files don't stay immutable in the temp
        // folder.
        Chattr("-i", files);
      }
    }

    private static void Chattr(string flag, string[] files)
    {
      // The exit code isn't checked, so a chattr that fails, for instance without root, leaves
      // only the mode bits in effect; a Win32Exception, thrown when chattr can't be started, is
      // ignored.
      try
      {
        using Process chattr = Process.Start("chattr", files.Prepend(flag));
        chattr.WaitForExit();
      }
      catch (Win32Exception)
      {
      }
    }

    [Fact]
    public void ConversionWritesScansSignalsAndSpectraIntoTheTree()
    {
      QuantDataAccess access = ChromatogramTests.Open(WithDetector());

      // Conversion must succeed with the VWD1 files read-only, so it may only read them.
      WhileReadOnly(Directory.GetFiles(Path.Combine(access.DataFileName, "AcqData"), "VWD1.*"),
        () => Assert.True(access.ConvertToIndexedData(true)));

      using BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(access.DataFileName, "AcqData", "MSTree2.bin")));
      AssertHeader(reader);
      // Two scans: cycles are expected as 1 and 2 even though no cycle field is written, and each
      // TIC is 3 (1 + 2, then 3).
      Assert.Equal(2, reader.ReadInt32());
      AssertScan(reader, IonPolarity.Positive, 1, 1, 3, 100, 1, 101, 2);
      AssertScan(reader, IonPolarity.Negative, 2, 2, 3, 102, 3);
      AssertHeader(reader);
      // One signal: device name, ordinal, signal name, description and point count, then each
      // point as a double x and an unscaled float y.
      Assert.Equal(1, reader.ReadInt32());
      Assert.Equal(new[] { "VWD", "1", "A", "A signal", "3" },
        new[] { reader.ReadString(), reader.ReadInt32().ToString(), reader.ReadString(), reader.ReadString(), reader.ReadInt32().ToString() });
      foreach ((double x, float y) in new[] { (0d, 1f), (0.5, 2f), (1d, 3f) })
      {
        Assert.Equal(x, reader.ReadDouble());
        Assert.Equal(y, reader.ReadSingle());
      }
      // Two spectrum points, each written with its device name, ordinal and spectrum time.
      Assert.Equal(2, reader.ReadInt32());
      foreach ((double x, float y) in new[] { (200d, 5f), (210d, 6f) })
      {
        Assert.Equal("VWD", reader.ReadString());
        Assert.Equal(1, reader.ReadInt32());
        Assert.Equal(0.2, reader.ReadDouble());
        Assert.Equal(x, reader.ReadDouble());
        Assert.Equal(y, reader.ReadSingle());
      }
      // The stream must be fully consumed, so any extra field in the tree fails here.
      Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
    }

    [Fact]
    public void AnExistingTreeIsReplacedOnlyWhenAskedTo()
    {
      QuantDataAccess access = ChromatogramTests.Open(WithDetector());
      string tree = Path.Combine(access.DataFileName, "AcqData", "MSTree2.bin");
      File.WriteAllText(tree, "old");

      // Without overwrite, an existing tree is left as is and false is returned.
      Assert.False(access.ConvertToIndexedData(false));
      Assert.Equal("old", File.ReadAllText(tree));

      Assert.True(access.ConvertToIndexedData(true));
      // The replaced tree is no longer the three bytes of "old".
      Assert.NotEqual(3, new System.IO.FileInfo(tree).Length);
    }

    [Fact]
    public void DevicesAreListedAndFound()
    {
      DevicesXmlReader devices = new DevicesXmlReader(WithDetector().Directory);
      devices.Read();

      Assert.True(devices.MsDataPresent);
      Assert.True(devices.NonMsSignalsPresent);
      // Devices are keyed by name plus ordinal, and only the VWD counts as a detector.
      Assert.Equal(new[] { "QTOF1", "VWD1" }, devices.GetDeviceList());
      Assert.Equal(new[] { "VWD1" }, devices.GetDetectorDeviceList());
      DeviceInfo vwd = devices.GetDeviceByNameAndOrdinalNumber("VWD1");
      Assert.Equal(DeviceType.VariableWavelengthDetector, vwd.DeviceType);
      // DeviceID is 2 because the VWD is the second device written.
      Assert.Equal(2, vwd.DeviceID);
      Assert.Null(devices.GetDeviceByNameAndOrdinalNumber("VWD2"));
    }

    [Fact]
    public void SignalsAreReadWithXAsStartAndStepOrAsFloats()
    {
      AcqDataWriter writer = new AcqDataWriter();
      writer.WriteSignals("ADC1",
        new TestSignal { Name = "Stepped", X = new[] { 1, 1.5, 2 }, Y = new[] { 4f, 5f, 6f }, YScale = 2 },
        new TestSignal { Name = "Floats", X = new[] { 0.25, 0.5, 0.75 }, Y = new[] { 7f, 8f, 9f }, XAsFloatArray = true });
      // Only the .cd/.cg pair is written; no scans or Devices.xml are needed for these readers.
      SignalCDFileReader directory = new SignalCDFileReader(writer.Directory, "ADC1");
      Assert.True(directory.Read());
      Assert.Equal(new[] { "Stepped", "Floats" }, directory.GetSignalList());

      using SignalCGFileReader data = new SignalCGFileReader(writer.Directory, "ADC1");
      data.ReadSignalChromatogram(directory.GetSignalByName("Stepped"), out double[] x, out float[] y);
      // Stepped x is rebuilt from start 1 and step 0.5, and y from the stored 2, 2.5, 3 times the
      // scale 2.
      Assert.Equal(new[] { 1, 1.5, 2 }, x);
      Assert.Equal(new[] { 4f, 5f, 6f }, y);
      data.ReadSignalChromatogram(directory.GetSignalByName("Floats"), out x, out y);
      Assert.Equal(new[] { 0.25, 0.5, 0.75 }, x);
      Assert.Equal(new[] { 7f, 8f, 9f }, y);
    }

    [Fact]
    public void BadDeviceFilesThrow()
    {
      AcqDataWriter duplicate = new AcqDataWriter();
      duplicate.WriteDevices(("VWD", 1, DeviceType.VariableWavelengthDetector), ("VWD", 1, DeviceType.GenericDetector));
      // Two devices named VWD with ordinal 1 share the key VWD1, and the reader wraps the
      // resulting ArgumentException.
      ApplicationException error = Assert.Throws<ApplicationException>(() => new DevicesXmlReader(duplicate.Directory).Read());
      Assert.IsType<ArgumentException>(error.InnerException);

      AcqDataWriter even = new AcqDataWriter();
      // Even sampling is written to the directory, and reading its data is rejected.
      even.WriteSignals("ADC1", new TestSignal { Name = "A", X = new[] { 0d, 1d }, Y = new[] { 1f, 2f }, Sampling = XSamplingType.Even });
      SignalCDFileReader directory = new SignalCDFileReader(even.Directory, "ADC1");
      directory.Read();
      using (SignalCGFileReader data = new SignalCGFileReader(even.Directory, "ADC1"))
      {
        error = Assert.Throws<ApplicationException>(() => data.ReadSignalChromatogram(directory.GetSignalByName("A"), out _, out _));
        Assert.Equal("Unsupported XSamplingType: Even", error.InnerException.Message);
      }

      AcqDataWriter twoFormats = new AcqDataWriter();
      // A format count of 2 fails when only the spectrum directory is read.
      twoFormats.WriteSpectra("VWD1", SpectrumTimes, SpectrumX, SpectrumY, formatCount: 2);
      error = Assert.Throws<ApplicationException>(() => new SpectrumDirFileReader(twoFormats.Directory, "VWD1").Read());
      Assert.Equal("Invalid number of spectrum formats: expected 1, got 2", error.InnerException.Message);

      AcqDataWriter tooManyPoints = WithDetector();
      // Overwrites the spectrum files with a stated count of 1000 for two stored points; the error
      // comes only when conversion reads the spectrum.
      tooManyPoints.WriteSpectra("VWD1", SpectrumTimes, SpectrumX, SpectrumY, pointCount: 1000);
      QuantDataAccess access = ChromatogramTests.Open(tooManyPoints);
      error = Assert.Throws<ApplicationException>(() => access.ConvertToIndexedData(true));
      Assert.Equal("Invalid number of data points: 1000", error.InnerException.Message);
    }
  }
}
