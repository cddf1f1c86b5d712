using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// A list of ranges; a value lies in the set when one of its ranges contains it, so an empty set
  /// contains nothing.
  /// </summary>
  internal class DoubleSet : List<DoubleRange>
  {
    internal DoubleSet()
    {
    }

    /// <summary>
    /// One range for each range of the collection; a null collection gives an empty set.
    /// </summary>
    internal DoubleSet(RangeCollection ranges)
    {
      if (ranges != null)
      {
        foreach (IRange range in ranges)
        {
          this.Add(new DoubleRange(range));
        }
      }
    }

    internal bool Contains(double value)
    {
      foreach (DoubleRange range in this)
      {
        if (range.Contains(value))
        {
          return true;
        }
      }
      return false;
    }
  }
}
