/*
 * Tests chromatogram extraction end to end. Each test builds a small run with AcqDataWriter,
 * writes and opens it through Open, and reads one chromatogram through Read, which fills a
 * PSetExtractChrom with the chromatogram type, polarity, scan type and optional m/z and
 * m/z-of-interest ranges. The expected x values are scan times, and the y values are sums of the
 * written abundances.
 */
using System.Linq;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
  public class ChromatogramTests
  {
    /// <summary>
    /// Calls Write, so any changes to the writer's scans or fields must be made before this.
    /// </summary>
    internal static QuantDataAccess Open(AcqDataWriter writer)
    {
      QuantDataAccess access = new QuantDataAccess(new NumericFormat());
      access.OpenDataFile(writer.Write());
      return access;
    }

    internal static IChromatogram Read(QuantDataAccess access, ChromType type, IonPolarity polarity = IonPolarity.Plus,
      MSScanType scanType = MSScanType.All, IRange mzRange = null, IRange mzOfInterest = null)
    {
      PSetExtractChrom request = new PSetExtractChrom { ChromatogramType = type, IonPolarityFilter = polarity, MSScanTypeFilter = scanType };
      if (mzRange != null)
      {
        request.IncludeMassRanges.Add(mzRange);
      }
      if (mzOfInterest != null)
      {
        request.MzOfInterestFilter.Add(mzOfInterest);
      }
      // Single throws unless the request yields exactly one chromatogram.
      return access.ReadChromatogram(request).Single();
    }

    [Fact]
    public void TicHasOnePointPerScan()
    {
      AcqDataWriter writer = new AcqDataWriter()
        .Add(1, new[] { 100d }, new[] { 10f })
        .Add(2, new[] { 100d, 101d }, new[] { 20f, 5f })
        .Add(3, new[] { 100d }, new[] { 30f });

      // Scan 2 has two points, so its TIC is 20 + 5 = 25.
      IChromatogram tic = Read(Open(writer), ChromType.TIC);

      Assert.Equal(new[] { 1d, 2d, 3d }, tic.XYStore.XArray);
      Assert.Equal(new[] { 10f, 25f, 30f }, tic.XYStore.YArray);
      Assert.Equal("+ TIC Scan (** -> **) Run.d", tic.Title);
      Assert.False(((IMSChromDescription)tic.Description).IsCycleSummed);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TicIsSummedPerCycle(bool cycleField)
    {
      AcqDataWriter writer = new AcqDataWriter { WithCycleNumber = cycleField }
        .Add(1.0, new[] { 100d }, new[] { 10f }, methodId: 1)
        .Add(1.2, new[] { 100d }, new[] { 20f }, MSScanType.MRM, methodId: 2, mzOfInterest: 300)
        .Add(2.0, new[] { 100d }, new[] { 30f }, methodId: 1)
        .Add(2.2, new[] { 100d }, new[] { 40f }, MSScanType.MRM, methodId: 2, mzOfInterest: 300);
      if (cycleField)
      {
        // Cycles from the record, with fields between it and the polarity that each record type reads past.
        writer.ExtraFields.AddRange(new (string, object)[] { ("CalibrationID", 9), ("ChromScaleFactor", 1f), ("DDScanID", 3), ("DDScanParamMz", 0d) });
        // Times 1.0 and 1.2 get cycle 5, and times 2.0 and 2.2 get cycle 6.
        writer.Scans.ForEach(scan => scan.Cycle = scan.Time < 2 ? 5 : 6);
      }

      // The m/z-of-interest range 0 to 1000 admits the MRM scans at 300 alongside the full scans,
      // whose value is 0.
      IChromatogram tic = Read(Open(writer), ChromType.TIC, mzOfInterest: new MinMaxRange(0, 1000));

      Assert.Equal(2, tic.Count);
      // Each cycle becomes one point at the mean of its scan times and the sum of its TICs: (1.0 +
      // 1.2) / 2 = 1.1 with 10 + 20 = 30, and 2.1 with 30 + 40 = 70. Both cases expect this, with
      // and without a cycle field.
      Assert.Equal(1.1, tic.XYStore.XArray[0], 9);
      Assert.Equal(2.1, tic.XYStore.XArray[1], 9);
      Assert.Equal(new[] { 30f, 70f }, tic.XYStore.YArray);
      Assert.True(((IMSChromDescription)tic.Description).IsCycleSummed);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void EicSumsTheAbundancesInItsRangesFromPeaksAndSteppedProfiles(bool profile, bool peakFileToo)
    {
      double[] mz = { 100, 101, 102, 103 };
      AcqDataWriter writer = new AcqDataWriter { Profile = profile }
        .Add(1, mz, new[] { 1f, 2f, 4f, 8f })
        .Add(2, mz, new[] { 16f, 32f, 64f, 128f });
      if (peakFileToo)
      {
        // A header-only peak file of 68 bytes, the size Write gives an empty one, sits next to the
        // profile file; the profile data are still expected to be read.
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(writer.AcqData, "MSPeak.bin"), new byte[68]);
      }

      // The range 100.5 to 102.5 takes m/z 101 and 102, giving 2 + 4 = 6 and 32 + 64 = 96.
      IChromatogram eic = Read(Open(writer), ChromType.EICReference, mzRange: new MinMaxRange(100.5, 102.5));

      Assert.Equal(new[] { 1d, 2d }, eic.XYStore.XArray);
      Assert.Equal(new[] { 6f, 96f }, eic.XYStore.YArray);
      Assert.Equal("+ EIC(100.50-102.50) Run.d", eic.Title);
    }

    [Fact]
    public void MsMsScansCountOnlyForTheirMzOfInterest()
    {
      AcqDataWriter writer = new AcqDataWriter()
        .Add(1, new[] { 150d }, new[] { 5f }, MSScanType.MRM, mzOfInterest: 300)
        .Add(2, new[] { 150d }, new[] { 7f }, MSScanType.MRM, mzOfInterest: 400);
      QuantDataAccess access = Open(writer);
      MinMaxRange product = new MinMaxRange(149.5, 150.5);

      // With 300 ± 0.5 only the first scan passes, and its product m/z 150 lies in the 149.5 to
      // 150.5 range.
      IChromatogram kept = Read(access, ChromType.XIC, mzRange: product, mzOfInterest: new AsymmetricRange(300, 0.5, 0.5));
      Assert.Equal(new[] { 1d }, kept.XYStore.XArray);
      Assert.Equal(new[] { 5f }, kept.XYStore.YArray);

      // Without an m/z-of-interest range neither MRM scan is counted, and the empty chromatogram's
      // title says so.
      IChromatogram dropped = Read(access, ChromType.XIC, mzRange: product);
      Assert.Equal(0, dropped.Count);
      Assert.EndsWith("   ***NO DATA POINTS***", dropped.Title);
    }

    [Fact]
    public void PolarityAndScanTypeFiltersSelectTheScans()
    {
      AcqDataWriter writer = new AcqDataWriter()
        .Add(1, new[] { 100d }, new[] { 10f }, polarity: IonPolarity.Positive)
        .Add(2, new[] { 100d }, new[] { 20f }, polarity: IonPolarity.Negative);
      QuantDataAccess access = Open(writer);

      Assert.Equal(new[] { 1d }, Read(access, ChromType.TIC, IonPolarity.Plus).XYStore.XArray);
      Assert.Equal(new[] { 2d }, Read(access, ChromType.TIC, IonPolarity.Minus).XYStore.XArray);
      Assert.Equal(new[] { 1d, 2d }, Read(access, ChromType.TIC, IonPolarity.MinusAndPlus).XYStore.XArray);
      // No scan is SIM, so this filter leaves no points.
      Assert.Equal(0, Read(access, ChromType.TIC, IonPolarity.Plus, MSScanType.SIM).Count);

      Assert.Equal(new[] { 10f }, SpectrumTests.Read(access, 0, 5, IonPolarity.Plus).XYStore.YArray);
      Assert.Equal(new[] { 20f }, SpectrumTests.Read(access, 0, 5, IonPolarity.Negative).XYStore.YArray);
      // Over both polarities the spectrum is expected as 15, the mean of 10 and 20, rather than
      // their sum.
      Assert.Equal(new[] { 15f }, SpectrumTests.Read(access, 0, 5, IonPolarity.MinusAndPlus).XYStore.YArray);
    }

    [Fact]
    public void MetadataHoldsTheScanTimesAndSettingsAreHandedBack()
    {
      QuantDataAccess access = Open(new AcqDataWriter()
        .Add(0.5, new[] { 100d }, new[] { 1f })
        .Add(1.5, new[] { 100d }, new[] { 1f }));
      PSetUnits units = new PSetUnits();
      PSetPrecision precision = new PSetPrecision();

      access.SetUnitPrecisionValue(units, precision);

      Assert.Equal(new[] { 0.5, 1.5 }, access.AcquisitionMetaData.XArray);
      // The same instances handed in are handed back.
      Assert.Same(units, access.DataUnit);
      Assert.Same(precision, access.PrecisionType);
      Assert.False(access.IsDataDependentScanInfoPresent());
    }
  }
}
