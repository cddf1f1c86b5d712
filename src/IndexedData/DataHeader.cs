using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData
{
  /// <summary>
  /// How a data tree is meant to be used.
  /// </summary>
  public enum AccessType
  {
    Read,
    ReadOnly
  }

  /// <summary>
  /// The kind of mass spectrometer that acquired the data, as Contents.xml names it.
  /// </summary>
  public enum InstrumentType
  {
    Unknown,
    QQQ,
    TimeOfFlight,
    QTOF
  }

  /// <summary>
  /// The header that the MS and the non-MS data trees share: the instrument, the separation and
  /// which kinds of data are present.
  /// </summary>
  public class DataHeader
  {
    public InstrumentType InstrumentType { get; set; }

    public string InstrumentName { get; set; }

    public SeparationTechnique SeparationType { get; set; }

    public bool MSDataPresent { get; set; }

    public bool NonMSDataPresent { get; set; }

    /// <summary>
    /// Writes int InstrumentType, string InstrumentName, int SeparationType, bool MSDataPresent and
    /// bool NonMSDataPresent.
    /// </summary>
    internal void Write(BinaryWriter writer)
    {
      writer.Write((int)this.InstrumentType);
      writer.Write(this.InstrumentName);
      writer.Write((int)this.SeparationType);
      writer.Write(this.MSDataPresent);
      writer.Write(this.NonMSDataPresent);
    }
  }
}
