/*
 * Checks how QuantDataAccess.ReadSpectrum turns scans into one spectrum over a scan range:
 * averaging over a span, taking the nearest scan at a single time, and clipping to a mass range.
 * Read builds the extraction request that every test shares.
 */
using System.Linq;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
  public class SpectrumTests
  {
    /// <summary>
    /// Asks for positive-polarity full scans over start to end, with an optional mass range, and
    /// expects exactly one spectrum back.
    /// </summary>
    internal static ISpectrum Read(QuantDataAccess access, double start, double end, IonPolarity polarity = IonPolarity.Plus, IRange massRange = null)
    {
      PSetExtractSpectrum request = new PSetExtractSpectrum { IonPolarityFilter = polarity, MSScanTypeFilter = MSScanType.Scan, MassRange = massRange };
      request.ScanRange.Add(new MinMaxRange(start, end));
      return access.ReadSpectrum(request).Single();
    }

    private static QuantDataAccess ThreeScans()
    {
      // The third scan has only mass 100, so it is easy to tell apart if it leaks into a result.
      return ChromatogramTests.Open(new AcqDataWriter()
        .Add(1, new[] { 100d, 101d, 103d }, new[] { 10f, 20f, 30f })
        .Add(2, new[] { 100d, 101d, 103d }, new[] { 30f, 40f, 50f })
        .Add(3, new[] { 100d }, new[] { 99f }));
    }

    [Fact]
    public void SpectrumOverATimeRangeIsAveragedWithZerosInTheGaps()
    {
      // Only scans 1 and 2 fall in 0.5–2.5. Mass 100 averages (10+30)/2=20, mass 101 averages 30
      // and mass 103 averages 40, while 102, which no scan has, is filled as 0.
      ISpectrum spectrum = Read(ThreeScans(), 0.5, 2.5);

      Assert.Equal(new[] { 100d, 101d, 102d, 103d }, spectrum.XYStore.XArray);
      Assert.Equal(new[] { 20f, 30f, 0f, 40f }, spectrum.XYStore.YArray);
      Assert.Equal("+ Scan (0.500-2.500 min, 2 scans) Run.d", spectrum.Title);
    }

    [Fact]
    public void SpectrumAtASingleTimeIsTheNearestScan()
    {
      // A point range at 2.2 picks scan 2 alone, the nearest one, and returns its values
      // unaveraged with the same zero at 102.
      ISpectrum spectrum = Read(ThreeScans(), 2.2, 2.2);

      Assert.Equal(new[] { 100d, 101d, 102d, 103d }, spectrum.XYStore.XArray);
      Assert.Equal(new[] { 30f, 40f, 0f, 50f }, spectrum.XYStore.YArray);
      Assert.Equal("+ Scan (2.200-2.200 min, 1 scans) Run.d", spectrum.Title);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SpectrumKeepsOnlyTheMassRangeOfPeaksAndSteppedProfiles(bool profile)
    {
      QuantDataAccess access = ChromatogramTests.Open(new AcqDataWriter { Profile = profile }
        .Add(1, new[] { 100d, 101d, 102d, 103d }, new[] { 1f, 2f, 4f, 8f }));

      // The range 100.5–102.5 keeps only masses 101 and 102, both for peak data and for stepped
      // profile data.
      ISpectrum spectrum = Read(access, 0, 5, massRange: new MinMaxRange(100.5, 102.5));

      Assert.Equal(new[] { 101d, 102d }, spectrum.XYStore.XArray);
      Assert.Equal(new[] { 2f, 4f }, spectrum.XYStore.YArray);
    }
  }
}
