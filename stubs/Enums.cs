// Stand-in for the host application's data-analysis framework: the enumerations and the
// Enums helper that this library uses. Only the members that the library, its tests and its
// example call are declared; an enumeration with no members is only used as a type.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
  /// <summary>Polarity of the ions of a scan; each value has two names.</summary>
  public enum IonPolarity
  {
    Unassigned = 0,
    Unknown = Unassigned,
    Positive = 1,
    Plus = Positive,
    Negative = 2,
    Minus = Negative,
    Mixed = 3,
    MinusAndPlus = Mixed
  }

  /// <summary>Scan types, one bit a type.</summary>
  [Flags]
  public enum MSScanType
  {
    None = 0,
    Unspecified = None,
    Scan = 1,
    SelectedIon = 2,
    SIM = SelectedIon,
    Product = 4,
    ProductIon = Product,
    PrecursorIon = 8,
    NeutralLoss = 16,
    NeutralGain = 32,
    MultipleReaction = 64,
    MRM = MultipleReaction,
    ConstIon = 128,
    All = Scan | SelectedIon | Product | PrecursorIon | NeutralLoss | NeutralGain | MultipleReaction | ConstIon,
    NonMS = 256
  }

  /// <summary>MS levels present in a file; All when none is known.</summary>
  [Flags]
  public enum MSLevel
  {
    All = 0,
    MS = 1,
    MSMS = 2
  }

  public enum ChromType { TIC = 1, XIC = 2, EICReference = 3, MassChromatogram = 4 }

  public enum SpecType { MassSpectrum = 1 }

  public enum XSamplingType { Even = 1, Sparse = 2, Stepped = 3, Padded = 4, IrregularDataInterval = 5, MSCentroid = 6, TimeInterval = 7 }

  public enum DrawingMode { Join = 1, Vertical = 2, VerticalWithPoints = 3 }

  public enum DataUnit { Minutes = 1, Counts = 2, MZ = 3, EICAbundance = 4, Time = 5, NumOfMolecules = 6 }

  public enum DataValueType { Unknown = 0, Int = 1, Float = 2, Double = 3, AcqTime = 4, IonAbundance = 5 }

  public enum DataSourceType { Local = 1, Others = 2 }

  public enum DeviceType
  {
    Unknown = 0,
    IonTrap = 1,
    Quadrupole = 2,
    QuadrupoleTimeOfFlight = 3,
    TandemQuadrupole = 4,
    TimeOfFlight = 5,
    AnalogDigitalConverter = 10,
    ElectronCaptureDetector = 11,
    EvaporativeLightScatteringDetector = 12,
    FlameIonizationDetector = 13,
    FluorescenceDetector = 14,
    GCDetector = 15,
    GenericDetector = 16,
    MultiWavelengthDetector = 17,
    RefractiveIndexDetector = 18,
    ThermalConductivityDetector = 19,
    VariableWavelengthDetector = 20
  }

  public enum StoredDataType { }

  public enum SeparationTechnique { GC = 1, LC = 2, CE = 3, DI = 4 }

  public enum MeasurementType { Unknown = 0 }

  public enum IRMStatus { }

  public enum IonizationMode { Unspecified = 0 }

  public enum MSStorageMode { Unspecified = 0, PeakOnly = 1, ProfileOnly = 2 }

  public enum CompressionScheme { }

  /// <summary>Stored value types; each common type has two names.</summary>
  public enum DataFileValueDataType
  {
    Signed16Bit = 1,
    Signed32Bit = 2,
    Int = Signed32Bit,
    Signed64Bit = 3,
    Float32Bit = 4,
    Float = Float32Bit,
    Float64Bit = 5,
    Double = Float64Bit
  }

  public enum PointValueStorageScheme { XStartDeltaX = 1, XArray = 2, YArray = 3 }

  public enum DesiredMSStorageType { }

  public enum SampleCategory { }

  public enum FileType { MSScanFile = 1 }

  public enum NumericColumnCategory { MZ = 1, Mass = 2, ChromaticRT = 3 }

  public enum LimitType { Hard = 1 }

  /// <summary>
  /// Conversions between the scan type flags and the MS levels.
  /// </summary>
  public static class Enums
  {
    /// <summary>The MS scan types among the given flags.</summary>
    public static MSScanType ToScanType(MSScanType scanTypes)
    {
      return scanTypes & MSScanType.All;
    }

    /// <summary>MS for full scans and selected ions, MSMS for the other MS types, both for a mix.</summary>
    public static MSLevel ToMSLevel(MSScanType scanTypes)
    {
      MSLevel level = MSLevel.All;
      if ((scanTypes & (MSScanType.Scan | MSScanType.SelectedIon)) != MSScanType.None)
      {
        level |= MSLevel.MS;
      }
      if ((scanTypes & MSScanType.All & ~(MSScanType.Scan | MSScanType.SelectedIon)) != MSScanType.None)
      {
        level |= MSLevel.MSMS;
      }
      return level;
    }
  }

  /// <summary>Helpers of the framework.</summary>
  public static class BaseUtilities
  {
    /// <summary>The name of an enumeration value; the stand-in has no localised names.</summary>
    public static string GetEnumString(Enum value, bool localized)
    {
      return value.ToString();
    }
  }
}
