// Stand-in for the host application's data-analysis framework: the chromatogram and spectrum
// base classes, their descriptions and stores, and the other data objects the library fills in.
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
  /// <summary>
  /// Keeps the arrays handed to SetData; a count of -1 takes the length of the x array.
  /// </summary>
  public class FXArrayStore : IFXArrayStore
  {
    private double[] xArray = new double[0];
    private float[] yArray = new float[0];

    public XSamplingType XSamplingType { get; set; }

    public int Capacity { get; set; }

    public int Count { get; set; }

    public double[] XArray
    {
      get { return this.xArray; }
    }

    public float[] YArray
    {
      get { return this.yArray; }
    }

    public void SetData(double[] xArray, float[] yArray, int count, IMinMaxRange xRange)
    {
      this.xArray = xArray;
      this.yArray = yArray;
      this.Count = count < 0 ? xArray.Length : count;
    }
  }

  /// <summary>
  /// What chromatograms and spectra share: the store of their points, whose count Limits sets,
  /// and how they are drawn.
  /// </summary>
  public abstract class FXDataBase : IFXData
  {
    private readonly IFXArrayStore store = new FXArrayStore();

    public IFXArrayStore XYStore
    {
      get { return this.store; }
    }

    public IFXArrayStore Limits
    {
      get { return this.store; }
    }

    public int Count
    {
      get { return this.store.Count; }
    }

    public string Title { get; protected set; }

    public IDescription Description { get; protected set; }

    public DrawingMode DefaultDrawingMode { get; set; }

    public IDataUnits DataUnits { get; set; }

    public IAcqMetaData AcquisitionMetaData { get; set; }
  }

  public class MSChromatogram : FXDataBase, IChromatogram
  {
    public bool DefaultSuppressNegativeYValues { get; set; }

    public RangeCollection TimeSegments { get; set; }
  }

  public class MassSpectrum : FXDataBase, ISpectrum
  {
    ISpecDescription ISpectrum.Description
    {
      get { return this.Description as ISpecDescription; }
    }
  }

  public class AcqDataSource
  {
    public string SourcePath { get; set; }

    public DataSourceType DataSourceType { get; set; }
  }

  public class MSChromDescription : IMSChromDescription
  {
    public ChromType ChromType { get; set; }

    public AcqDataSource DataSource { get; set; }

    public bool IsCycleSummed { get; set; }
  }

  public class MSDetails
  {
    public IonPolarity IonPolarity { get; set; }

    public MSScanType MSScanType { get; set; }

    public RangeCollection MZOfInterest { get; set; }
  }

  public class MassSpecDescription : ISpecDescription
  {
    public SpecType SpecType { get; set; }

    public AcqDataSource DataSource { get; set; }

    public IRange OverallAcqTimeRange { get; set; }

    public MSDetails MSDetails { get; set; }
  }

  public class DataUnits : IDataUnits
  {
    public DataUnit XUnit { get; set; }

    public DataValueType XValueType { get; set; }

    public DataUnit YUnit { get; set; }

    public DataValueType YValueType { get; set; }
  }

  /// <summary>Keeps the arrays handed to SetData.</summary>
  public class AcquisitionMetaData : IAcqMetaData
  {
    private double[] xArray = new double[0];
    private double[] yArray = new double[0];

    public double[] XArray
    {
      get { return this.xArray; }
    }

    public double[] YArray
    {
      get { return this.yArray; }
    }

    public void SetData(double[] xArray, double[] yArray, int count)
    {
      this.xArray = xArray;
      this.yArray = yArray;
    }
  }

  public class CoreList<T> : List<T>, ICoreList<T> { }

  public class MSScanRecordCollection { }

  public class PSetUnits : IPSetUnits { }

  public class PSetPrecision : IPSetPrecision { }
}
