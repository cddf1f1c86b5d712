// Stand-in for the host application's data-analysis framework: the number format and the
// extraction parameter sets that a host fills in and hands to the library.
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
  /// <summary>
  /// Format strings by column category: m/z and mass with two decimals, retention times with
  /// three.
  /// </summary>
  public class NumericFormat : INumericFormat
  {
    private static readonly Dictionary<NumericColumnCategory, string> formats = new Dictionary<NumericColumnCategory, string>
    {
      { NumericColumnCategory.MZ, "0.00" },
      { NumericColumnCategory.Mass, "0.00" },
      { NumericColumnCategory.ChromaticRT, "0.000" }
    };

    public string GetFormat(NumericColumnCategory category)
    {
      return formats[category];
    }
  }

  /// <summary>A chromatogram request.</summary>
  public class PSetExtractChrom : IPSetExtractChrom
  {
    public ChromType ChromatogramType { get; set; }

    public IRange ScanRange { get; set; } = new MinMaxRange(0d, double.MaxValue);

    public RangeCollection MzOfInterestFilter { get; set; } = new RangeCollection();

    public RangeCollection IncludeMassRanges { get; set; } = new RangeCollection();

    public IonPolarity IonPolarityFilter { get; set; }

    public MSScanType MSScanTypeFilter { get; set; }
  }

  /// <summary>A mass spectrum request.</summary>
  public class PSetExtractSpectrum : IPSetExtractSpectrum
  {
    public RangeCollection ScanRange { get; set; } = new RangeCollection();

    public RangeCollection MzOfInterestFilter { get; set; } = new RangeCollection();

    public IRange MassRange { get; set; }

    public IonPolarity IonPolarityFilter { get; set; }

    public MSScanType MSScanTypeFilter { get; set; }
  }
}
