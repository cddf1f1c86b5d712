using System.Collections.Generic;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData
{
  /// <summary>
  /// The values of one scan (the TIC point) or of one of its spectrum points. The caller reuses
  /// one instance, so the tree keeps copies.
  /// </summary>
  public class MSDataPoint
  {
    public MSDataPoint(InstrumentType instrumentType)
    {
      this.InstrumentType = instrumentType;
    }

    public InstrumentType InstrumentType { get; private set; }

    public MSScanType ScanType { get; set; }

    public IonPolarity Polarity { get; set; }

    public double RetentionTime { get; set; }

    public int CycleNumber { get; set; }

    public int TimeSegmentNumber { get; set; }

    public double CollisionEnergy { get; set; }

    public double FragmentorVoltage { get; set; }

    public double SelectedMz { get; set; }

    public float Abundance { get; set; }

    public double Mz { get; set; }

    public bool MixedPolaritiesPresent { get; set; }

    internal MSDataPoint Copy()
    {
      return (MSDataPoint)this.MemberwiseClone();
    }
  }

  /// <summary>
  /// The MS scans of a run, each with its spectrum points, in the order they were added.
  /// </summary>
  public class MSDataTree
  {
    private List<MSDataPoint> ticPoints = new List<MSDataPoint>();
    private List<List<MSDataPoint>> scanPoints = new List<List<MSDataPoint>>();

    public MSDataTree(AccessType accessType)
    {
      this.AccessType = accessType;
    }

    public AccessType AccessType { get; private set; }

    public DataHeader Header { get; set; }

    /// <summary>
    /// Adds a copy of the point as a new scan; the spectrum points added next belong to it.
    /// </summary>
    public void AddTICPoint(MSDataPoint dataPoint)
    {
      this.ticPoints.Add(dataPoint.Copy());
      this.scanPoints.Add(new List<MSDataPoint>());
    }

    /// <summary>
    /// Adds a copy of the point to the scan added last.
    /// </summary>
    public void AddDataPoint(MSDataPoint dataPoint)
    {
      this.scanPoints[this.scanPoints.Count - 1].Add(dataPoint.Copy());
    }

    /// <summary>
    /// Layout, little-endian as BinaryWriter writes it: the header (see DataHeader.Write); int
    /// scan count; per scan int ScanType, int Polarity, double RetentionTime, int CycleNumber,
    /// int TimeSegmentNumber, double CollisionEnergy, double FragmentorVoltage, double
    /// SelectedMz, float Abundance (the TIC), bool MixedPolaritiesPresent, int point count, then
    /// per point double Mz and float Abundance.
    /// </summary>
    public void Write(BinaryWriter writer)
    {
      this.Header.Write(writer);
      writer.Write(this.ticPoints.Count);
      for (int i = 0; i < this.ticPoints.Count; i++)
      {
        MSDataPoint scan = this.ticPoints[i];
        writer.Write((int)scan.ScanType);
        writer.Write((int)scan.Polarity);
        writer.Write(scan.RetentionTime);
        writer.Write(scan.CycleNumber);
        writer.Write(scan.TimeSegmentNumber);
        writer.Write(scan.CollisionEnergy);
        writer.Write(scan.FragmentorVoltage);
        writer.Write(scan.SelectedMz);
        writer.Write(scan.Abundance);
        writer.Write(scan.MixedPolaritiesPresent);
        writer.Write(this.scanPoints[i].Count);
        foreach (MSDataPoint point in this.scanPoints[i])
        {
          writer.Write(point.Mz);
          writer.Write(point.Abundance);
        }
      }
    }
  }
}
