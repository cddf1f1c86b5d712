// Stand-in for the host application's data-analysis framework: its interfaces. Each declares
// only what some code calls through it, or what this library implements explicitly.
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
  public interface IDataAccess
  {
    bool OpenDataFile(string dataDir);
  }

  public interface IReadChromatogram { }

  public interface IReadSpectra { }

  public interface ISample { }

  public interface IActuals { }

  public interface IUserCalibration { }

  public interface IBDAFileInformation
  {
    IBDAMSScanFileInformation MSScanFileInformation { get; }
    SeparationTechnique SeparationTechnique { get; }
    bool IsMSDataPresent();
    bool IsNonMSDataPresent();
    IBDAFileInformation Clone();
  }

  public interface IBDAMSScanFileInformation
  {
    ICoreList<double> CollisionEnergies { get; }
    ICoreList<double> FragmentorVoltages { get; }
    DeviceType DeviceType { get; }
    IonPolarity IonPolarity { get; }
    IRange[] MRMTransitions { get; }
    MSLevel MSLevel { get; }
    double MzScanRangeMaximum { get; }
    double MzScanRangeMinimum { get; }
    int[] ScanMethodNumbers { get; }
    MSScanType ScanTypes { get; }
    double[] SIMIons { get; }
    MSStorageMode SpectraFormat { get; }
    long TotalScansPresent { get; }
    bool Contains(MSScanType key);
    IBDAMSScanTypeInformation[] GetMSScanTypeInformation();
    IBDAMSScanTypeInformation GetMSScanTypeInformation(MSScanType scanType);
    IBDAMSScanFileInformation Clone();
  }

  public interface IBDAMSScanTypeInformation
  {
    IonPolarity IonPolarities { get; }
    MSScanType MSScanType { get; }
    double[] MzOfInterest { get; }
    bool Contains(double mzOfInterest);
    IBDAMSScanTypeInformation Clone();
  }

  public interface IUnitsAndPrecision
  {
    DataUnit DataUnit { get; set; }
    DataValueType DataValueType { get; set; }
  }

  public interface IRange : IUnitsAndPrecision
  {
    double Start { get; }
    double End { get; }
    bool IsEmpty();
  }

  public interface IMinMaxRange : IRange { }

  public interface IXYData
  {
    string Title { get; }
    int Count { get; }
    IFXArrayStore XYStore { get; }
  }

  public interface IFXData : IXYData
  {
    IDescription Description { get; }
  }

  public interface IChromatogram : IFXData
  {
    RangeCollection TimeSegments { get; }
  }

  public interface ISpectrum : IFXData
  {
    new ISpecDescription Description { get; }
  }

  public interface IDescription { }

  public interface ISpecDescription : IDescription { }

  public interface IMSChromDescription : IDescription
  {
    ChromType ChromType { get; set; }
    AcqDataSource DataSource { get; set; }
    bool IsCycleSummed { get; set; }
  }

  /// <summary>
  /// The x and y arrays of a chromatogram or spectrum, with their point count.
  /// </summary>
  public interface IFXArrayStore
  {
    XSamplingType XSamplingType { get; set; }
    int Capacity { get; set; }
    int Count { get; set; }
    double[] XArray { get; }
    float[] YArray { get; }
    void SetData(double[] xArray, float[] yArray, int count, IMinMaxRange xRange);
  }

  public interface IDataUnits
  {
    DataUnit XUnit { get; set; }
    DataValueType XValueType { get; set; }
    DataUnit YUnit { get; set; }
    DataValueType YValueType { get; set; }
  }

  public interface IAcqMetaData
  {
    double[] XArray { get; }
    void SetData(double[] xArray, double[] yArray, int count);
  }

  public interface ICoreList<T> : IList<T> { }

  public interface INumericFormat
  {
    string GetFormat(NumericColumnCategory category);
  }

  public interface IPSetUnits { }

  public interface IPSetPrecision { }

  public interface IPSetExtractChrom
  {
    ChromType ChromatogramType { get; }
    IRange ScanRange { get; }
    RangeCollection MzOfInterestFilter { get; }
    RangeCollection IncludeMassRanges { get; }
    IonPolarity IonPolarityFilter { get; }
    MSScanType MSScanTypeFilter { get; }
  }

  public interface IPSetExtractSpectrum
  {
    RangeCollection ScanRange { get; }
    RangeCollection MzOfInterestFilter { get; }
    IRange MassRange { get; }
    IonPolarity IonPolarityFilter { get; }
    MSScanType MSScanTypeFilter { get; }
  }

  public interface IPSetExcludeMass { }

  public interface IPSetPeakSpectrumExtraction { }

  public interface IPSetPeakID { }

  public interface IPSetRangeCollection { }

  public interface IPSetDeviceDelayInfo { }

  public interface IPSetTofCalibration { }
}
