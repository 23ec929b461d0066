using GrapeCity.ActiveReports.Web.Internal;
using GrapeCity.ActiveReports.Web.Tools;
using System;
using System.ComponentModel;
using System.Web.UI;

namespace GrapeCity.ActiveReports.Web
{
    /// <summary>
    /// Contains default values of the report export settings for every export format.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DefaultExportSettings : IJsonSerializable
    {
        /// <summary>
        /// Gets or sets the CSV export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public CsvExportSettings CsvExportSettings { get; set; } = new CsvExportSettings();

        /// <summary>
        /// Gets or sets the CSV Data export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvDataExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public CsvDataExportSettings CsvDataExportSettings { get; set; } = new CsvDataExportSettings();

        /// <summary>
        /// Gets or sets the Doc export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_DocExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public DocExportSettings DocExportSettings { get; set; } = new DocExportSettings();

        /// <summary>
        /// Gets or sets the Docx export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public DocxExportSettings DocxExportSettings { get; set; } = new DocxExportSettings();

        /// <summary>
        /// Gets or sets the Json export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_JsonExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public JsonExportSettings JsonExportSettings { get; set; } = new JsonExportSettings();

        /// <summary>
        /// Gets or sets the Mht export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public MhtExportSettings MhtExportSettings { get; set; } = new MhtExportSettings();

        /// <summary>
        /// Gets or sets the Pdf export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public PdfExportSettings PdfExportSettings { get; set; } = new PdfExportSettings();

        /// <summary>
        /// Gets or sets the Rtf export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_RtfExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public RtfExportSettings RtfExportSettings { get; set; } = new RtfExportSettings();

        /// <summary>
        /// Gets or sets the Tiff export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_TiffExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public TiffExportSettings TiffExportSettings { get; set; } = new TiffExportSettings();

        /// <summary>
        /// Gets or sets the Txt export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_TxtExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public TxtExportSettings TxtExportSettings { get; set; } = new TxtExportSettings();

        /// <summary>
        /// Gets or sets the Xls export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public XlsExportSettings XlsExportSettings { get; set; } = new XlsExportSettings();

        /// <summary>
        /// Gets or sets the Xlsx export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_XlsxExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public XlsxExportSettings XlsxExportSettings { get; set; } = new XlsxExportSettings();

        /// <summary>
        /// Gets or sets the Xlsx Data export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_XlsxDataExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public XlsxDataExportSettings XlsxDataExportSettings { get; set; } = new XlsxDataExportSettings();

        /// <summary>
        /// Gets or sets the Xml export settings.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_XmlExportSettings")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public XmlExportSettings XmlExportSettings { get; set; } = new XmlExportSettings();

        #region IJsonSerializable
        /// <summary>
        /// Json serializes a <see cref="DefaultExportSettings"/>class.
        /// </summary>
        public string ToJson()
        {
            // Keys are lowercase format names, and each value is the raw JSON text returned by
            // that format's ToJson. That text is inserted without escaping, so every nested ToJson
            // must itself return a valid JSON value. Doubled braces in the interpolated string
            // produce the literal outer braces. A null settings property throws here.
            return /*lang=json,strict*/ $@"{{
                ""csv"": {CsvExportSettings.ToJson()},
                ""csvdata"": {CsvDataExportSettings.ToJson()},
                ""doc"": {DocExportSettings.ToJson()},
                ""docx"": {DocxExportSettings.ToJson()},
                ""json"": {JsonExportSettings.ToJson()},
                ""mht"": {MhtExportSettings.ToJson()},
                ""pdf"": {PdfExportSettings.ToJson()},
                ""rtf"": {RtfExportSettings.ToJson()},
                ""tiff"": {TiffExportSettings.ToJson()},
                ""txt"": {TxtExportSettings.ToJson()},
                ""xls"": {XlsExportSettings.ToJson()},
                ""xlsx"": {XlsxExportSettings.ToJson()},
                ""xlsxdata"": {XlsxDataExportSettings.ToJson()},
                ""xml"": {XmlExportSettings.ToJson()}
            }}";
        }
        #endregion IJsonSerializable
        
        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString() => string.Empty;
    }

    /// <summary>
    /// Represents a default export settings to control report export to a specific file format.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class BaseExportSettings : IJsonSerializable
    {
        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_BaseDefaultSettings_FileName")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting FileName { get; set; } = new StringDefaultExportSetting { Visible = true };

        #region IJsonSerializable
        /// <summary>
        /// Json serializes a class inheriting <see cref="BaseExportSettings"/>.
        /// </summary>
        public string ToJson()
        {
            var settings = new System.Collections.Generic.List<string>();
            // Public instance properties, including the inherited FileName, are serialized. Key
            // order follows reflection order, which the runtime does not guarantee.
            var properties = GetType().GetProperties();
            foreach (var propertyInfo in properties)
            {
                // Every public property of a derived class must hold a DefaultExportSetting, or
                // the cast throws. A null value throws when ToJson is called on it. Property names
                // become keys verbatim, so "FileName" keeps its casing, unlike the lowercase
                // format keys in DefaultExportSettings.
                var item = "\"" + propertyInfo.Name + "\": " + ((DefaultExportSetting)propertyInfo.GetValue(this)).ToJson();
                settings.Add(item);
            }
            // Entries are joined with commas, for example {"FileName": {...},"Author": {...}}.
            // FileName is always present, so the object is never empty.
            return "{" + string.Join(",", settings) + "}";
        }
        #endregion IJsonSerializable
        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString() => string.Empty;
    }

    /// <summary>
    /// Represents a default CSV Data export settings to control report export to a csv data file format.
    /// </summary>
    public class CsvDataExportSettings : BaseExportSettings
    {
        /// <summary>
        /// Gets or sets the delimiter between columns. Specify any string as delimiter value.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvExportSettings_ColumnsDelimeter")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting ColumnsDelimiter { get; set; } = new StringDefaultExportSetting();

        /// <summary>
        /// Gets or sets the option that specify whether header should appear in the CSV output or not.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvExportSettings_NoHeader")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public BoolDefaultExportSetting NoHeader { get; set; } = new BoolDefaultExportSetting();

        /// <summary>
        /// Gets or sets the character used to quote all strings exported to CSV format.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvExportSettings_QuotationSymbol")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting QuotationSymbol { get; set; } = new StringDefaultExportSetting();

        /// <summary>
        /// Gets or sets the delimiter between rows. Specify any string as delimiter value.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvExportSettings_RowsDelimeter")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting RowsDelimiter { get; set; } = new StringDefaultExportSetting();

        /// <summary>
        /// Gets or sets CSV output encoding.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvExportSettings_Encoding")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public EnumDefaultExportSetting<Encodings> Encoding { get; set; } = new EnumDefaultExportSetting<Encodings>();

        /// <summary>
        /// Specifies encoding of a CSV file.
        /// </summary>
        public enum Encodings
        {
            /// <summary>
            /// UTF-8 encoding.
            /// </summary>
            [Description("utf-8")]
            utf_8,

            /// <summary>
            /// US-ASCII encoding.
            /// </summary>
            [Description("us-ascii")]
            us_ascii,

            /// <summary>
            /// UTF-16 encoding.
            /// </summary>
            [Description("utf-16")]
            utf_16,
        }
    }

    /// <summary>
    /// Represents a default Csv export settings to control report Csv export.
    /// </summary>
    public class CsvExportSettings : CsvDataExportSettings
    {
        /// <summary>
        /// Gets or sets the .NET custom date/time format used in converting to string.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvExportSettings_DateTimeFormat")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting DateTimeFormat { get; set; } = new StringDefaultExportSetting();

        /// <summary>
        /// Gets or sets the .NET custom format used in converting numbers to string
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvExportSettings_NumericFormat")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting NumericFormat { get; set; } = new StringDefaultExportSetting();

        /// <summary>
        /// Gets or sets the strings to quote.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_CsvExportSettings_QuotationMode")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public EnumDefaultExportSetting<GrapeCity.ActiveReports.Export.Text.Page.QuotationMode> QuotationMode { get; set; } = new EnumDefaultExportSetting<GrapeCity.ActiveReports.Export.Text.Page.QuotationMode>();
    }

    /// <summary>
    /// Represents a default Doc export settings to control report Doc export.
    /// </summary>
    public class DocExportSettings : BaseExportSettings
    {
        /// <summary>
        /// Gets or sets the document author.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_DocExportSettings_Author")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting Author { get; set; } = new StringDefaultExportSetting();
        /// <summary>
        /// Gets or sets a string of letters describing or categorizing the document contents.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_DocExportSettings_Categories")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting Categories { get; set; } = new StringDefaultExportSetting();
        /// <summary>
        /// Gets or sets the base URL for element references in the exported report.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_DocExportSettings_BaseHref")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting BaseHref { get; set; } = new StringDefaultExportSetting();
        /// <summary>
        /// Gets or sets the software tool that was used in creating the Doc document.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_DocExportSettings_Generator")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting Generator { get; set; } = new StringDefaultExportSetting();

        /// <summary>
        /// Gets or sets the page height.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_DocExportSettings_PageHeight")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting PageHeight { get; set; } = new StringDefaultExportSetting();

        /// <summary>
        /// Gets or sets the page width.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_DocExportSettings_PageWidth")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting PageWidth { get; set; } = new StringDefaultExportSetting();

        /// <summary>
        /// Gets or sets the document title.
        /// </summary>
        [LocalizedDescription("Properties_DefaultExportSettings_DocExportSettings_Title")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public StringDefaultExportSetting Title { get; set; } = new StringDefaultExportSetting();


    }
}
