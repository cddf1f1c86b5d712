// Stand-in for the host application's data-analysis framework: ranges and limits.
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
  /// <summary>
  /// A range from Start to End; the one made without bounds is empty. Two ranges are equal when
  /// both are empty, or when their bounds are equal.
  /// </summary>
  public class MinMaxRange : IMinMaxRange
  {
    private readonly bool isEmpty;

    public MinMaxRange()
    {
      this.isEmpty = true;
    }

    public MinMaxRange(double start, double end)
    {
      this.Start = start;
      this.End = end;
    }

    public double Start { get; private set; }

    public double End { get; private set; }

    public DataUnit DataUnit { get; set; }

    public DataValueType DataValueType { get; set; }

    public bool IsEmpty()
    {
      return this.isEmpty;
    }

    public override bool Equals(object obj)
    {
      MinMaxRange other = obj as MinMaxRange;
      return other != null && other.isEmpty == this.isEmpty && other.Start == this.Start && other.End == this.End;
    }

    public override int GetHashCode()
    {
      return this.Start.GetHashCode() ^ this.End.GetHashCode();
    }
  }

  /// <summary>
  /// A range around a center: from Center - minusDelta to Center + plusDelta.
  /// </summary>
  public class AsymmetricRange : MinMaxRange
  {
    public AsymmetricRange(double center, double minusDelta, double plusDelta)
      : base(center - minusDelta, center + plusDelta)
    {
      this.Center = center;
    }

    public double Center { get; private set; }
  }

  /// <summary>An ordered list of ranges.</summary>
  public class RangeCollection : List<IRange> { }

  /// <summary>The lower and upper limit of a value.</summary>
  public class DoubleParameterLimit
  {
    public DoubleParameterLimit(double minimum, double maximum, LimitType minimumType, LimitType maximumType)
    {
      this.Minimum = minimum;
      this.Maximum = maximum;
    }

    public double Minimum { get; private set; }

    public double Maximum { get; private set; }
  }
}
