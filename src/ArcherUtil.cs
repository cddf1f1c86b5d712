using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// The chromatography that separated the sample, as Contents.xml names it.
  /// </summary>
  internal enum ChromatographyType
  {
    Unknown,
    GC,
    LC,
    CE
  }

  /// <summary>
  /// Reads the run's descriptions in the data directory: the time segments of AcqData/MSTS.xml
  /// and the instrument and chromatography of AcqData/Contents.xml. A missing file or element
  /// gives an empty collection, an empty name or the unknown value.
  /// </summary>
  internal static class ArcherUtil
  {
    private const string TIME_SEGMENT_FILE = "AcqData/MSTS.xml";
    private const string CONTENTS_FILE = "AcqData/Contents.xml";

    /// <summary>
    /// One range from StartTime to EndTime for each TimeSegment, in file order.
    /// </summary>
    internal static RangeCollection ReadTimeSegments(string dataDirectory)
    {
      RangeCollection segments = new RangeCollection();
      XmlDocument document = LoadDocument(dataDirectory, TIME_SEGMENT_FILE);
      if (document != null)
      {
        foreach (XmlNode segment in document.DocumentElement.SelectNodes("TimeSegment"))
        {
          double start = double.Parse(XmlUtil.GetElementText(segment, "StartTime", true), CultureInfo.InvariantCulture);
          double end = double.Parse(XmlUtil.GetElementText(segment, "EndTime", true), CultureInfo.InvariantCulture);
          segments.Add(new MinMaxRange(start, end));
        }
      }
      return segments;
    }

    internal static string ReadInstrumentName(string dataDirectory)
    {
      return ReadContentsText(dataDirectory, "InstrumentName");
    }

    internal static string ReadInstrumentType(string dataDirectory)
    {
      return ReadContentsText(dataDirectory, "InstrumentType");
    }

    internal static ChromatographyType GetChromatographyType(string dataDirectory)
    {
      ChromatographyType chromType;
      if (!Enum.TryParse(ReadContentsText(dataDirectory, "ChromatographyType"), out chromType))
      {
        chromType = ChromatographyType.Unknown;
      }
      return chromType;
    }

    private static string ReadContentsText(string dataDirectory, string elementName)
    {
      XmlDocument document = LoadDocument(dataDirectory, CONTENTS_FILE);
      string text = document == null ? null : XmlUtil.GetElementText(document.DocumentElement, elementName, false);
      return text == null ? string.Empty : text.Trim();
    }

    private static XmlDocument LoadDocument(string dataDirectory, string fileName)
    {
      string path = Path.Combine(dataDirectory, fileName);
      if (!File.Exists(path))
      {
        return null;
      }
      XmlDocument document = new XmlDocument();
      document.XmlResolver = null;
      document.Load(path);
      return document;
    }
  }
}
