namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// A closed range of doubles: a value lies in it when Min &lt;= value &lt;= Max.
  /// </summary>
  internal class DoubleRange
  {
    private double min;
    private double max;

    internal DoubleRange(double min, double max)
    {
      this.min = min;
      this.max = max;
    }

    /// <summary>
    /// Takes Min and Max from the range's Start and End.
    /// </summary>
    internal DoubleRange(IRange range)
      : this(range.Start, range.End)
    {
    }

    internal double Min
    {
      get { return this.min; }
    }

    internal double Max
    {
      get { return this.max; }
    }

    internal bool Contains(double value)
    {
      return this.min <= value && value <= this.max;
    }
  }
}
