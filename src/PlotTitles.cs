using System.Globalization;
using System.IO;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// Builds the titles of extracted chromatograms in the manner of the TIC title.
  /// </summary>
  internal class PlotTitles
  {
    private INumericFormat numberFormat;

    internal PlotTitles(INumericFormat numberFormat)
    {
      this.numberFormat = numberFormat;
    }

    /// <summary>
    /// The polarity sign ("-" for Minus, "+" otherwise), the extracted m/z ranges in the number
    /// format's MZ format, then the data file name. With a two-decimal format a title reads
    /// "+ EIC(100.00-101.00) " followed by the data file name.
    /// </summary>
    internal string GetChromTitle(IPSetExtractChrom filter, string dataDirectory, int count)
    {
      string mzFormat = this.numberFormat.GetFormat(NumericColumnCategory.MZ);
      StringBuilder sb = new StringBuilder(256);
      sb.Append(filter.IonPolarityFilter == IonPolarity.Minus ? "-" : "+");
      sb.Append(" EIC(");
      for (int i = 0; i < filter.IncludeMassRanges.Count; i++)
      {
        IRange range = filter.IncludeMassRanges[i];
        if (i > 0)
        {
          sb.Append(", ");
        }
        sb.Append(range.Start.ToString(mzFormat, CultureInfo.CurrentUICulture));
        sb.Append("-");
        sb.Append(range.End.ToString(mzFormat, CultureInfo.CurrentUICulture));
      }
      sb.Append(") ");
      sb.Append(Path.GetFileName(dataDirectory));
      if (count == 0)
      {
        sb.Append("   ***NO DATA POINTS***");
      }
      return sb.ToString();
    }
  }
}
