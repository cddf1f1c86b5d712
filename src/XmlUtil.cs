using System;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// Reads attribute and child element texts of XML nodes.
  /// </summary>
  internal static class XmlUtil
  {
    /// <summary>
    /// The text of the node's attribute; throws when the node has no such attribute.
    /// </summary>
    internal static string GetAttributeText(XmlNode node, string attributeName)
    {
      XmlAttribute attribute = node.Attributes[attributeName];
      if (attribute == null)
      {
        throw new ApplicationException("Missing attribute " + attributeName + " of " + node.Name);
      }
      return attribute.Value;
    }

    /// <summary>
    /// The text of the node's first child element of that name. A missing element throws when it
    /// is required and gives null otherwise.
    /// </summary>
    internal static string GetElementText(XmlNode node, string elementName, bool required)
    {
      XmlNode element = node.SelectSingleNode(elementName);
      if (element == null && required)
      {
        throw new ApplicationException("Missing element " + elementName + " of " + node.Name);
      }
      return element == null ? null : element.InnerText;
    }
  }
}
