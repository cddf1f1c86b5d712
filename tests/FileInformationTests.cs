/*
 * Checks the file information built from written runs. Scan types, polarity, method numbers, m/z
 * of interest, transitions, energies and the m/z range come from the scan records, while the
 * separation technique comes from Contents.xml and the time segments from MSTS.xml when these
 * exist.
 */
using System.Linq;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
  public class FileInformationTests
  {
    [Fact]
    public void MrmDataWithBothPolaritiesIsDescribed()
    {
      AcqDataWriter writer = new AcqDataWriter()
        .Add(1, new[] { 150d, 200d }, new[] { 1f, 2f }, MSScanType.MRM, IonPolarity.Positive, 1, 300, 10)
        .Add(2, new[] { 250d }, new[] { 3f }, MSScanType.MRM, IonPolarity.Negative, 2, 400, 20)
        .Add(3, new[] { 150d, 200d }, new[] { 4f, 5f }, MSScanType.MRM, IonPolarity.Positive, 1, 300, 10);
      // Fragmentor isn't an Add parameter, so it is set on every scan afterwards.
      writer.Scans.ForEach(scan => scan.Fragmentor = 135);
      IBDAFileInformation file = ChromatogramTests.Open(writer).FileInformation;
      IBDAMSScanFileInformation info = file.MSScanFileInformation;

      Assert.True(file.IsMSDataPresent());
      Assert.False(file.IsNonMSDataPresent());
      // No Contents.xml is written here, and DI is expected in that case.
      Assert.Equal(SeparationTechnique.DI, file.SeparationTechnique);
      Assert.Equal(MSScanType.MRM, info.ScanTypes);
      Assert.True(info.Contains(MSScanType.MRM));
      Assert.False(info.Contains(MSScanType.Scan));
      // One positive and one negative polarity give Mixed.
      Assert.Equal(IonPolarity.Mixed, info.IonPolarity);
      Assert.Equal(new[] { 1, 2 }, info.ScanMethodNumbers);
      Assert.Equal(new[] { 300d, 400d }, info.SIMIons);
      // Each transition pairs a scan's m/z of interest with each of its product m/z values; scan 3
      // repeats scan 1, and its transitions aren't listed twice.
      Assert.Equal(new[] { "300-150", "300-200", "400-250" }, info.MRMTransitions.Select(t => t.Start + "-" + t.End));
      Assert.Equal(new[] { 10d, 20d }, info.CollisionEnergies);
      Assert.Equal(new[] { 135d }, info.FragmentorVoltages);
      Assert.Equal(MSLevel.MSMS, info.MSLevel);
      Assert.Equal(3, info.TotalScansPresent);
      Assert.Equal(DeviceType.TandemQuadrupole, info.DeviceType);
      Assert.Equal(MSStorageMode.PeakOnly, info.SpectraFormat);

      IBDAMSScanTypeInformation mrm = Assert.Single(info.GetMSScanTypeInformation());
      Assert.Same(mrm, info.GetMSScanTypeInformation(MSScanType.MRM));
      Assert.Null(info.GetMSScanTypeInformation(MSScanType.Scan));
      Assert.Equal(MSScanType.MRM, mrm.MSScanType);
      Assert.Equal(IonPolarity.Mixed, mrm.IonPolarities);
      Assert.Equal(new[] { 300d, 400d }, mrm.MzOfInterest);
      Assert.True(mrm.Contains(400));
    }

    [Fact]
    public void FullScanDataReportsItsMzRangeAndSeparation()
    {
      AcqDataWriter writer = new AcqDataWriter { Profile = true }
        .Add(1, new[] { 50.5, 51.5 }, new[] { 1f, 2f })
        .Add(2, new[] { 998.5, 999.5 }, new[] { 3f, 4f });
      writer.WriteContents("Bench QQQ", "QQQ", "LC");
      QuantDataAccess access = ChromatogramTests.Open(writer);
      IBDAMSScanFileInformation info = access.FileInformation.MSScanFileInformation;

      Assert.Equal(MSLevel.MS, info.MSLevel);
      Assert.Equal(MSStorageMode.ProfileOnly, info.SpectraFormat);
      // The minimum is the first profile start, 50.5, and the maximum the last point of scan 2:
      // 998.5 plus a step of 1 is 999.5.
      Assert.Equal(50.5, info.MzScanRangeMinimum);
      Assert.Equal(999.5, info.MzScanRangeMaximum);
      Assert.Equal(50.5, access.MassRangesOverallLimit.Minimum);
      Assert.Equal(999.5, access.MassRangesOverallLimit.Maximum);
      // Contents.xml, written before Open, names LC.
      Assert.Equal(SeparationTechnique.LC, access.FileInformation.SeparationTechnique);
    }

    [Fact]
    public void TimeSegmentsComeFromMsts()
    {
      AcqDataWriter writer = new AcqDataWriter().Add(1, new[] { 100d }, new[] { 1f });
      writer.WriteTimeSegments(0, 2.5, 2.5, 5);
      QuantDataAccess access = ChromatogramTests.Open(writer);

      RangeCollection segments = access.GetTimeSegmentRanges();
      Assert.Equal(new[] { "0-2.5", "2.5-5" }, segments.Select(s => s.Start + "-" + s.End));
      // The chromatogram is expected to carry the segments from MSTS.xml with the same bounds,
      // compared element by element.
      Assert.Equal(segments, ChromatogramTests.Read(access, ChromType.TIC).TimeSegments);

      // Without MSTS.xml the list is empty rather than null.
      Assert.Empty(ChromatogramTests.Open(new AcqDataWriter().Add(1, new[] { 100d }, new[] { 1f })).GetTimeSegmentRanges());
    }
  }
}
