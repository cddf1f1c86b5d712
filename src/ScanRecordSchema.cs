using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// Builds the ordered list of scan record fields from the ScanRecordType sequence of the schema
  /// file. List order is the field order in each binary scan record.
  /// </summary>
  class ScanRecordSchema : IDisposable
  {
    #region Constants
    const string SCHEMA_FILE = "AcqData/MSScan.xsd";
    #endregion

    #region Static Data
    /// <summary>
    /// Maps every ScanRecordField name to its value. Schema elements whose names match no member
    /// are silently ignored.
    /// </summary>
    static Dictionary<string, ScanRecordField> sFieldIDs = new Dictionary<string, ScanRecordField>();
    #endregion

    #region Instance Data
    private string schemaPath;
    List<ScanRecordField> fields;
    bool hasCycleNumber;
    #endregion

    #region Static Constructor
    static ScanRecordSchema()
    {
      string[] labels = Enum.GetNames(typeof(ScanRecordField));
      foreach (string label in labels)
      {
        sFieldIDs.Add(label, (ScanRecordField)Enum.Parse(typeof(ScanRecordField), label));
      }
    }
    #endregion

    #region Constructors

    internal ScanRecordSchema(string dataDirectory)
    {
      this.schemaPath = Path.Combine(dataDirectory, SCHEMA_FILE);
      this.fields = new List<ScanRecordField>();
      if (!File.Exists(schemaPath))
      {
        throw new ApplicationException(string.Format(
          System.Globalization.CultureInfo.CurrentUICulture,
          Resources.Msg_RecordSchemaNotFound,
          schemaPath));
      }
      FastParseSchema();
    }

    #endregion

    #region IDisposable members
    /// <summary>
    /// Only releases the field list; after this, Fields returns null.
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize(this);
      this.Dispose(true);
    }


    protected void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (fields != null)
        {
          fields.Clear();
          fields = null;
        }
      }
    }

    #endregion

    #region Accessors
    internal List<ScanRecordField> Fields
    {
      get { return fields; }
    }

    internal bool HasCycleNumber
    {
      get { return hasCycleNumber; }
    }
    #endregion

    #region private methods
    /// <summary>
    /// Enables ability to discern field names and order in one convenient class
    /// This function checks if the current field is defined in ScanRecordField class
    /// If yes, we add the field to "fields", so that later we can know the sequence of
    /// the fields within the binary scan record.
    /// </summary>
    private void ParseSchema()
    {
      // Fallback parser. It takes the first complex type named ScanRecordType and reads only the
      // elements listed directly in its sequence. Unlike the fast path, it does not descend into
      // DataDependentScanParamType. A non-sequence particle leaves fields empty.
      XmlReader reader = null;
      try
      {
        reader = new XmlTextReader(schemaPath);
        XmlSchema schema = XmlSchema.Read(reader, null);
        foreach (XmlSchemaObject schemaObject in schema.Items)
        {
          XmlSchemaComplexType complexType = schemaObject as XmlSchemaComplexType;
          if (complexType != null)
          {
            if (complexType.Name == "ScanRecordType")
            {
              XmlSchemaSequence sequence = complexType.Particle as XmlSchemaSequence;
              if (sequence == null)
              {
                break;
              }
              foreach (XmlSchemaObject seqItem in sequence.Items)
              {
                XmlSchemaElement element = seqItem as XmlSchemaElement;
                if (element != null && sFieldIDs.ContainsKey(element.Name))
                {
                  ScanRecordField field = sFieldIDs[element.Name];
                  fields.Add(field);
                  if (ScanRecordField.CycleNumber == field)
                  {
                    hasCycleNumber = true;
                  }
                }
              }
              break;
            }
          }
        }
      }
      finally
      {
        if (reader != null)
        {
          reader.Close();
        }
      }
    }

    /// <summary>
    /// Once the file is fastParsed, it returns to "Count". If it fails, throws exception.
    /// </summary>
    private void FastParseSchema()
    {
      // In my experiments, sometimes, I might delete files causing the fastparse fail.
      // In such cases, I would like to use the slow XMLReader to parse the xsd file.
      // This can help retain the previous functionality so that nothing will break.
      try
      {
        // Fast path: reads the whole file as text and scans it line by line. Any exception clears
        // the partial field list and falls back to ParseSchema, so fields are never a mix of both
        // parsers.
        StreamReader srdr = new StreamReader(schemaPath);
        string fileBuf = srdr.ReadToEnd();
        srdr.Close();

        // retrieve the stuff between the 'complexType name="ScanRecordType"' 
        // and </xs:sequence>
        string bulk = fileBuf;
        // If the marker is missing, IndexOf returns -1 and Substring throws. That exception is
        // what triggers the fallback.
        bulk = bulk.Substring(bulk.IndexOf(c_ScanRecordType));
        bulk = bulk.Substring(bulk.IndexOf(c_xs_element));

        StringReader srdrstr = new StringReader(bulk);

        FastParseSequence(srdrstr, fileBuf);
      }
      catch (Exception)
      {
        this.fields.Clear();
        ParseSchema();
      }
    }


    /// <summary>
    /// Expects one element per line that begins with &lt;xs:element name=", and comments that begin
    /// a line. Other element forms are skipped. The scan stops at the first line that is exactly
    /// &lt;/xs:sequence&gt;, or at the end of the text.
    /// </summary>
    private void FastParseSequence(StringReader srdrstr, string fileBuf)
    {
      string lineStr = null;
      string fieldNameStr = null;
      bool inComment = false;
      bool hitEnd = false;

      // skip white spaces
      // skip comments
      // <xs:element name="blah" 
      do
      {

        //read a line
        lineStr = srdrstr.ReadLine();
        if (lineStr == null)
        {
          hitEnd = true;
        }
        else
        {

          lineStr = lineStr.Trim();

          if (!inComment)
          {
            // A comment that opens and closes on one line is skipped without entering comment
            // mode.
            if (lineStr.StartsWith(c_xml_starting_comment))
            {
              if (!lineStr.EndsWith(c_xml_ending_comment))
              {
                inComment = true;
              }
            }
            else if (lineStr.StartsWith(c_xs_element_name))
            {
              // Takes the text between name=" and the next quote: <xs:element name="Abc"
              // type="xs:int"/> yields Abc. This assumes =" directly follows name.
              fieldNameStr = lineStr.Substring(c_xs_element_name_equal_quote.Length);
              fieldNameStr = fieldNameStr.Substring(0, fieldNameStr.IndexOf(c_quote));

              // if this field up-to now is defined
              if (sFieldIDs.ContainsKey(fieldNameStr))
              {
                ScanRecordField field = sFieldIDs[fieldNameStr];
                fields.Add(field);
                if (ScanRecordField.CycleNumber == field)
                {
                  hasCycleNumber = true;
                }
              }
              else if (fieldNameStr == c_DataDependentScanParamType)
              {
                // recursively look into this type.
                string bulkstr = fileBuf;
                // The nested type's sequence is parsed by the same routine, so its fields are
                // inserted where the DataDependentScanParamType element stands, keeping record
                // order.
                bulkstr = bulkstr.Substring(bulkstr.IndexOf(c_DataDependentScanParamType_colon_startcomplextype));
                bulkstr = bulkstr.Substring(bulkstr.IndexOf(c_xs_element));

                StringReader srdrstr2 = new StringReader(bulkstr);

                FastParseSequence(srdrstr2, bulkstr);
              }
            }
          }
          else // must look for end of comment
          {
            if (lineStr.EndsWith(c_xml_ending_comment))
            {
              inComment = false;
            }
          }

          // Tested in or out of comment mode, and after trimming, so only an exact match ends this
          // level.
          if (lineStr == c_xs_sequence_colon_end)
          {
            hitEnd = true;
          }
        }
      }
      while (hitEnd == false);
    }
    #endregion

    #region Const strings contained in XSD File, used by this fast parsing method.
    const string c_ScanRecordType = "name=\"ScanRecordType\">";

    const string c_xs_element = "<xs:element";
    const string c_xml_starting_comment = "<!--";
    const string c_xml_ending_comment = "-->";
    const string c_xs_element_name = "<xs:element name";
    const string c_xs_element_name_equal_quote = c_xs_element_name + "=\"";

    const char c_quote = '"';

    const string c_DataDependentScanParamType = "DataDependentScanParamType";
    const string c_DataDependentScanParamType_colon_startcomplextype = "name=\"" + c_DataDependentScanParamType + "\">";
    const string c_xs_sequence_colon_end = "</xs:sequence>";
    #endregion
  }
}
