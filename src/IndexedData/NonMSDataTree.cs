using System.Collections.Generic;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData
{
  /// <summary>
  /// The values of a detector signal or of one point of a device spectrum. The caller reuses one
  /// instance, so the tree keeps copies.
  /// </summary>
  public class NonMSDataPoint
  {
    public NonMSDataPoint(string deviceName, int ordinalNumber)
    {
      this.DeviceName = deviceName;
      this.OrdinalNumber = ordinalNumber;
    }

    public string DeviceName { get; private set; }

    public int OrdinalNumber { get; private set; }

    public string SignalName { get; set; }

    public string SignalDescription { get; set; }

    public double RetentionTime { get; set; }

    public double Signal { get; set; }

    public float Intensity { get; set; }

    internal NonMSDataPoint Copy()
    {
      return (NonMSDataPoint)this.MemberwiseClone();
    }
  }

  /// <summary>
  /// The detector signal chromatograms and the device spectrum points of a run.
  /// </summary>
  public class NonMSDataTree
  {
    private List<NonMSDataPoint> signals = new List<NonMSDataPoint>();
    private List<double[]> signalTimes = new List<double[]>();
    private List<float[]> signalValues = new List<float[]>();
    private List<NonMSDataPoint> spectrumPoints = new List<NonMSDataPoint>();

    public NonMSDataTree(AccessType accessType, DataHeader header)
    {
      this.AccessType = accessType;
      this.Header = header;
    }

    public AccessType AccessType { get; private set; }

    public DataHeader Header { get; private set; }

    /// <summary>
    /// Adds a signal chromatogram: a copy of the point names it, the arrays hold its times and
    /// values.
    /// </summary>
    public void AddChromSegment(NonMSDataPoint dataPoint, double[] xArray, float[] yArray)
    {
      this.signals.Add(dataPoint.Copy());
      this.signalTimes.Add(xArray);
      this.signalValues.Add(yArray);
    }

    /// <summary>
    /// Adds a copy of a device spectrum point.
    /// </summary>
    public void AddDataPoint(NonMSDataPoint dataPoint)
    {
      this.spectrumPoints.Add(dataPoint.Copy());
    }

    /// <summary>
    /// Layout, little-endian as BinaryWriter writes it: the header (see DataHeader.Write); int
    /// signal count; per signal string DeviceName, int OrdinalNumber, string SignalName, string
    /// SignalDescription, int point count, then per point double time and float value; int
    /// spectrum point count; per point string DeviceName, int OrdinalNumber, double
    /// RetentionTime, double Signal (the x value) and float Intensity.
    /// </summary>
    public void Write(BinaryWriter writer)
    {
      this.Header.Write(writer);
      writer.Write(this.signals.Count);
      for (int i = 0; i < this.signals.Count; i++)
      {
        NonMSDataPoint signal = this.signals[i];
        writer.Write(signal.DeviceName);
        writer.Write(signal.OrdinalNumber);
        writer.Write(signal.SignalName);
        writer.Write(signal.SignalDescription);
        writer.Write(this.signalTimes[i].Length);
        for (int j = 0; j < this.signalTimes[i].Length; j++)
        {
          writer.Write(this.signalTimes[i][j]);
          writer.Write(this.signalValues[i][j]);
        }
      }
      writer.Write(this.spectrumPoints.Count);
      foreach (NonMSDataPoint point in this.spectrumPoints)
      {
        writer.Write(point.DeviceName);
        writer.Write(point.OrdinalNumber);
        writer.Write(point.RetentionTime);
        writer.Write(point.Signal);
        writer.Write(point.Intensity);
      }
    }
  }
}
