/*
 * Holds one scan's peaks in four storage forms behind the SpectrumData base: paired double/float,
 * double/int and float/float arrays, and SteppedSpectrumData. The stepped form derives m/z values
 * from a start and step, and a subclass indexer supplies its abundances. Every form can sum the
 * abundances a chromatogram filter accepts, and can add filtered points into a shared
 * m/z-to-abundance dictionary while a spectrum is built across scans. Each can also list its m/z
 * values as a new double array, and feed points to an MSDataTree by refilling the caller's
 * MSDataPoint before each AddDataPoint call.
 */
using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// Base class to represent spectrum data.
  /// </summary>
  abstract class SpectrumData
  {
    /// <summary>
    /// Returns a the sum of the abundance of all peaks. User can optionally specify peak filter which specifies m/z ranges of interest for this summation.
    /// </summary>
    /// <example>
    /// IF we have following m/z-abundance pairs
    ///  (<10.0, 20>), (<10.1, 34>), (<11.2, 10>), (<12.0, 200>), (<20.0, 10>), (<20.2, 20>)
    /// and the filter is [ [10, 11], [20 <= 21] ), the function should return 20 + 34 + 10 + 20
    /// </example>
    /// <param name="filter"></param>
    /// <returns></returns>
    internal abstract double GetSummedYValue(ChromatogramFilter filter);
    /// <summary>
    /// Points are keyed by exact m/z, so the same m/z seen in several scans is summed into one
    /// entry.
    /// </summary>
    internal abstract void AccumulateSpectrum(Dictionary<double, double> spectrum, SpectrumFilter specFilter);
    internal abstract int Count { get; }
    internal abstract double[] MZValues { get; }
    internal abstract void ConvertToIndexedData(MSDataTree indexedData, MSDataPoint dataPt);
  }

  /// <summary>
  /// Stores the caller's arrays rather than copies. Loops run over mz.Length while Count reports
  /// abundance.Length, so both arrays are expected to have the same length.
  /// </summary>
  class SpectrumDataDF : SpectrumData
  {
    private double[] mz;
    private float[] abundance;

    internal SpectrumDataDF(double mz, float abundance)
    {
      this.mz = new double[] { mz };
      this.abundance = new float[] { abundance };
    }

    internal SpectrumDataDF(double[] mz, float[] abundance)
    {
      this.mz = mz;
      this.abundance = abundance;
    }

    internal override double GetSummedYValue(ChromatogramFilter filter)
    {
      double sum = 0;
      for (int i = 0; i < mz.Length; i++)
      {
        if (filter.Includes(mz[i]))
        {
          sum += abundance[i];
        }
      }
      return sum;
    }

    internal override void AccumulateSpectrum(Dictionary<double, double> spectrum, SpectrumFilter specFilter)
    {
      double mzValue = 0;
      for (int i = 0; i < mz.Length; i++)
      {
        if (specFilter.Includes(mzValue = mz[i]))
        {
          double curAbd = 0;
          // TryGetValue followed by assignment adds to an existing entry; otherwise a new entry is
          // created with this point's abundance.
          if (spectrum.TryGetValue(mzValue, out curAbd))
          {
            spectrum[mzValue] = (curAbd + abundance[i]);
          }
          else
          {
            spectrum.Add(mzValue, abundance[i]);
          }
        }
      }
    }

    internal override int Count
    {
      get { return abundance.Length; }
    }

    internal override double[] MZValues
    {
      // Clone gives the caller a separate copy of the m/z array.
      get { return (double[])mz.Clone(); }
    }

    internal override void ConvertToIndexedData(MSDataTree indexedData, MSDataPoint dataPt)
    {
      for (int i=0; i<this.Count; i++)
      {
        dataPt.Mz = mz[i];
        dataPt.Abundance = abundance[i];
        indexedData.AddDataPoint(dataPt);
      }
    }
  }

  /// <summary>
  /// Same layout as SpectrumDataDF but with integer abundances, which are widened to double when
  /// summed or accumulated.
  /// </summary>
  class SpectrumDataDI : SpectrumData
  {
    private double[] mz;
    private int[] abundance;

    internal SpectrumDataDI(double mz, int abundance)
    {
      this.mz = new double[] { mz };
      this.abundance = new int[] { abundance };
    }

    internal SpectrumDataDI(double[] mz, int[] abundance)
    {
      this.mz = mz;
      this.abundance = abundance;
    }

    internal override double GetSummedYValue(ChromatogramFilter filter)
    {
      double sum = 0;
      for (int i = 0; i < mz.Length; i++)
      {
        if (filter.Includes(mz[i]))
        {
          sum += abundance[i];
        }
      }
      return sum;
    }

    internal override void AccumulateSpectrum(Dictionary<double, double> spectrum, SpectrumFilter specFilter)
    {
      double mzValue = 0;
      for (int i = 0; i < mz.Length; i++)
      {
        if (specFilter.Includes(mzValue = mz[i]))
        {
          double curAbd = 0;
          if (spectrum.TryGetValue(mzValue, out curAbd))
          {
            spectrum[mzValue] = (curAbd + abundance[i]);
          }
          else
          {
            spectrum.Add(mzValue, abundance[i]);
          }
        }
      }
    }

    internal override int Count
    {
      get { return abundance.Length; }
    }

    internal override double[] MZValues
    {
      get { return (double[])mz.Clone(); }
    }

    internal override void ConvertToIndexedData(MSDataTree indexedData, MSDataPoint dataPt)
    {
      for (int i = 0; i < this.Count; i++)
      {
        dataPt.Mz = mz[i];
        dataPt.Abundance = abundance[i];
        indexedData.AddDataPoint(dataPt);
      }
    }
  }

  /// <summary>
  /// Float m/z values are widened to double for filtering and as dictionary keys. 100.1f becomes
  /// 100.0999984741211, so its key differs from a double 100.1 coming from another record.
  /// </summary>
  class SpectrumDataFF : SpectrumData
  {
    private float[] mz;
    private float[] abundance;

    internal SpectrumDataFF(float mz, float abundance)
    {
      this.mz = new float[] { mz };
      this.abundance = new float[] { abundance };
    }

    internal SpectrumDataFF(float[] mz, float[] abundance)
    {
      this.mz = mz;
      this.abundance = abundance;
    }

    internal override double GetSummedYValue(ChromatogramFilter filter)
    {
      double sum = 0;
      for (int i = 0; i < mz.Length; i++)
      {
        if (filter.Includes(mz[i]))
        {
          sum += abundance[i];
        }
      }
      return sum;
    }

    internal override void AccumulateSpectrum(Dictionary<double, double> spectrum, SpectrumFilter specFilter)
    {
      double mzValue = 0;
      for (int i = 0; i < mz.Length; i++)
      {
        if (specFilter.Includes(mzValue = mz[i]))
        {
          double curAbd = 0;
          if (spectrum.TryGetValue(mzValue, out curAbd))
          {
            spectrum[mzValue] = (curAbd + abundance[i]);
          }
          else
          {
            spectrum.Add(mzValue, abundance[i]);
          }
        }
      }
    }

    internal override int Count
    {
      get { return abundance.Length; }
    }

    internal override double[] MZValues
    {
      get 
      {
        double[] mzVals = new double[mz.Length];
        // Array.Copy widens each float to double while copying.
        Array.Copy(mz, mzVals, mz.Length);
        return mzVals;
      }
    }

    internal override void ConvertToIndexedData(MSDataTree indexedData, MSDataPoint dataPt)
    {
      for (int i = 0; i < this.Count; i++)
      {
        dataPt.Mz = mz[i];
        dataPt.Abundance = abundance[i];
        indexedData.AddDataPoint(dataPt);
      }
    }
  }

  /// <summary>
  /// m/z values are not stored: point i sits at mzStart plus i steps. Subclasses supply Count and
  /// the abundance indexer.
  /// </summary>
  abstract class SteppedSpectrumData : SpectrumData
  {
    private double mzStart;
    private double mzStep;

    internal abstract double this[int index] { get; }

    internal SteppedSpectrumData(double mzStart, double mzStep)
    {
      this.mzStart = mzStart;
      this.mzStep = mzStep;
    }

    /// <summary>
    /// Gives the total abundance for points in the scan that are >= chromFilter.Start and <= chromFilter.End
    /// </summary>
    /// <param name="chromFilter"></param>
    /// <returns></returns>
    internal override double GetSummedYValue(ChromatogramFilter chromFilter)
    {
      // Works by index arithmetic over each MzFilter range rather than testing every point. With
      // mzStart 100, step 0.5 and range [101.2, 102.6], first = ceil(2.4) = 3 and last =
      // floor(5.2) = 5, so points 101.5, 102.0 and 102.5 are summed. Each range is summed
      // separately, so a point inside two overlapping ranges is added twice.
      double totalAbundance = 0;
      for (int i =0; i<chromFilter.MzFilter.Count; i++)
      {
        DoubleRange range= chromFilter.MzFilter[i];
        // Get the index of the first position with m/z value greater or equal than... 
        int first = (int)Math.Ceiling((range.Min - mzStart)/mzStep);
        int last = (int)Math.Floor((range.Max - mzStart)/mzStep);
        if (first < 0)
        {
          first = 0;
        }
        // Clamping keeps the loop inside the data. A range entirely below mzStart leaves last
        // negative, so nothing is added.
        if (last >= this.Count)
        {
          last = this.Count - 1;
        }
        while (first <= last)
        {
          totalAbundance += this[first];
          first++;
        }
      }
      return totalAbundance;
    }

    internal override void AccumulateSpectrum(Dictionary<double, double> spectrum, SpectrumFilter specFilter)
    {
      // The m/z is advanced by repeated addition, so keys can drift slightly from mzStart + index
      // × mzStep through rounding.
      double mzValue = mzStart;
      int index = 0;
      while (index < this.Count)
      {
        if (specFilter.Includes(mzValue))
        {
          double curAbd = 0;
          if (spectrum.TryGetValue(mzValue, out curAbd))
          {
            spectrum[mzValue] = (curAbd + this[index]);
          }
          else
          {
            spectrum.Add(mzValue, this[index]);
          }
        }
        index++;
        mzValue += this.mzStep;
      }
    }

    internal override double[] MZValues
    {
      get 
      {
        // Built by the same repeated addition as AccumulateSpectrum, so these values match the
        // keys it produces.
        double[] mzs = new double[this.Count];
        double mz = mzStart;
        for (int i = 0; i < mzs.Length; i++)
        {
          mzs[i] = mz;
          mz += mzStep;
        }
        return mzs;
      }
    }

    internal override void ConvertToIndexedData(MSDataTree indexedData, MSDataPoint dataPt)
    {
      double mz = mzStart;
      for (int i = 0; i < this.Count; i++)
      {
        dataPt.Mz = mz;
        // Abundances from the indexer are narrowed to float when handed to the data point.
        dataPt.Abundance = (float)this[i];
        indexedData.AddDataPoint(dataPt);
        mz += mzStep;
      }
    }
  }
}
