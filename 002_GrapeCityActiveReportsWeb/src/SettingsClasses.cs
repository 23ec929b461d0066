using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Web.Internal;
using GrapeCity.ActiveReports.Web.Tools;
using System.Web;
using System.Web.UI;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Export.Xml.Section;

namespace GrapeCity.ActiveReports.Web
{
  /// <summary>
  /// This class holds the RTF export options shown in the viewer's export dialog. Each property is
  /// a DefaultExportSetting that carries its own Visible flag, true by default, and an optional
  /// preset value. A freshly constructed instance therefore shows every option with no preset. The
  /// property initialisers guarantee the settings objects are never null unless a caller assigns
  /// null.
  /// </summary>
  public class RtfExportSettings : BaseExportSettings
  {
    /// <summary>
    /// Gets or sets an option specifying whether to generate the Shape elements in rich text format (RTF).
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_RtfExportSettings_EnableShapes")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting EnableShapes { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets the pagination default export setting.
    /// </summary>
    /// <value>
    /// The pagination.
    /// </value>
    [LocalizedDescription("Properties_DefaultExportSettings_RtfExportSettings_Pagination")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting Pagination { get; set; } = new BoolDefaultExportSetting();
  }

  /// <summary>
  /// This class holds the TIFF export options. The two DPI settings are independent integer
  /// settings, so a preset for one axis does not imply a value for the other. Each enum-typed
  /// setting is bound to the TIFF section CompressionScheme enum.
  /// </summary>
  public class TiffExportSettings : BaseExportSettings
  {
    /// <summary>
    /// The compression scheme that is valid for an instance of a codec, such as TIFF coded images or LZW compression scheme.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TiffExportSettings_Compression")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<GrapeCity.ActiveReports.Export.Image.Tiff.Section.CompressionScheme> Compression { get; set; } = new EnumDefaultExportSetting<GrapeCity.ActiveReports.Export.Image.Tiff.Section.CompressionScheme>();

    /// <summary>
    /// Gets default export setting specifying whether to specify a halftone printout using black pixels on a white background.
    /// Pixel dithering can alter the light and dark pattern of the pixels so that the halftone image prints more accurately.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TiffExportSettings_Dither")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting Dither { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets default export setting specifying the horizontal resolution, in dots per inch, at which to save the image.
    /// Higher DPI specifies to perform a higher resolution snap.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TiffExportSettings_DpiX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public IntDefaultExportSetting DpiX { get; set; } = new IntDefaultExportSetting();

    /// <summary>
    /// Gets default export setting specifying the vertical resolution, in dots per inch, at which to save the image.
    /// Higher DPI specifies to perform a higher resolution snap.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TiffExportSettings_DpiY")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public IntDefaultExportSetting DpiY { get; set; } = new IntDefaultExportSetting();

    /// <summary>
    /// Gets default export setting specifying whether to create one multipage TIFF or separate TIFF files for each page.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TiffExportSettings_Pagination")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting Pagination { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// The compression scheme that is valid for an instance of a codec, such as TIFF coded images or LZW compression scheme.
    /// </summary>
    [LocalizedDescription("Properties_DefaultExportSettings_TiffExportSettings_CompressionScheme")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<GrapeCity.ActiveReports.Export.Image.Tiff.Section.CompressionScheme> CompressionScheme { get; set; } = new EnumDefaultExportSetting<GrapeCity.ActiveReports.Export.Image.Tiff.Section.CompressionScheme>();

  }

  /// <summary>
  /// This class holds the text export options. The nested Encodings enum carries Description
  /// attributes with the lowercase hyphenated encoding names. Its member names use underscores
  /// because C# identifiers cannot contain hyphens.
  /// </summary>
  public class TxtExportSettings : BaseExportSettings
  {
    /// <summary>
    /// Gets or sets the PreserveHiddenText default export setting.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TxtExportSettings_PreserveHiddenText")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<PreserveHiddenText> PreserveHiddenText { get; set; } = new EnumDefaultExportSetting<PreserveHiddenText>();

    /// <summary>
    /// Gets or sets the default export setting controlling the encoding used when exporting pages to text.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TxtExportSettings_Encoding")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<Encodings> Encoding { get; set; } = new EnumDefaultExportSetting<Encodings>();

    /// <summary>
    /// Gets or sets the default export setting specifying a custom separator to designate page breaks.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TxtExportSettings_PageDelimiter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting PageDelimiter { get; set; } = new StringDefaultExportSetting();


    /// <summary>
    /// Gets or sets the default export setting specifying the QuotationSymbol.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TxtExportSettings_QuotationSymbol")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting QuotationSymbol { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting specifying the mode of separating the data in columns.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TxtExportSettings_QuotationMode")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<GrapeCity.ActiveReports.Export.Xml.Section.QuotationMode> QuotationMode { get; set; } = new EnumDefaultExportSetting<GrapeCity.ActiveReports.Export.Xml.Section.QuotationMode>();

    /// <summary>
    /// Gets or sets the default export setting defining the character to be used to
    /// divide different text runs or cells in pages.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TxtExportSettings_TextDelimiter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting TextDelimiter { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets the default export setting specifying whether to suppress
    /// empty lines of texts when exporting pages in text format.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_TxtExportSettings_SuppressEmptyLines")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting SuppressEmptyLines { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Export encoding
    /// </summary>
    public enum Encodings
    {
      /// <summary>
      /// UTF-8 encoding format.
      /// </summary>
      [Description("utf-8")]
      utf_8,
      /// <summary>
      /// US-ASCII encoding format.
      /// </summary>
      [Description("us-ascii")]
      us_ascii,
      /// <summary>
      /// UTF-16 encoding format.
      /// </summary>
      [Description("utf-16")]
      utf_16
    }
  }
  
  /// <summary>
  /// These are options shared by the full Excel exports, Xls and Xlsx. XlsxDataExportSettings
  /// derives from BaseExportSettings directly, so it does not inherit the protection and
  /// right-to-left settings declared here. The password fields are plain string settings and are
  /// serialized like any other string setting.
  /// </summary>
  public abstract class BaseXlsExportSettings : BaseExportSettings
  {
    /// <summary>
    /// Gets or sets a default export setting specifying whether the sheet should be exported as right-to-left.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_RightToLeft")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting RightToLeft { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting controlling the password to be applied to the export.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_Password")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting Password { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting controlling the name the protection restricted the sheets to be edited.
    /// This has no meaning when Password and WritePassword are empty.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_ProtectedBy")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting ProtectedBy { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting. If true, export as read-only recommended.
    /// This has no meaning when ProtectedBy and WritePassword are empty.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_ReadOnlyRecommended")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting ReadOnlyRecommended { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting controlling the write password to be applied to the export.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_WritePassword")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting WritePassword { get; set; } = new StringDefaultExportSetting();
  }

  /// <summary>
  /// This adds the layout, sheet and page options used by both the Xls and Xlsx full exports.
  /// XlsExportSettings and XlsxExportSettings derive from here and only add their format-specific
  /// settings.
  /// </summary>
  public abstract class BaseXlsFullExportSettings : BaseXlsExportSettings
  {
    /// <summary>
    /// Gets or sets a default export setting specifying the resolution of the export. Multiple files may be generated if the shape is too big.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_ImageDpi")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public IntDefaultExportSetting ImageDpi { get; set; } = new IntDefaultExportSetting();

    /// <summary>
    /// Gets default export setting that specify whether to export toggles.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_EnableToggles")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting EnableToggles { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting that specify whether to export to multi sheets.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_MultiSheet")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting MultiSheet { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting controlling how the pages are arranged for Excel report.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_SheetMode")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<SheetMode> SheetMode { get; set; } = new EnumDefaultExportSetting<SheetMode>();

    /// <summary>
    /// Gets or sets a default export setting controlling how to convert the pages when exporting.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_LayoutMode")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<LayoutMode> LayoutMode { get; set; } = new EnumDefaultExportSetting<LayoutMode>();

    /// <summary>
    /// Gets or sets a default export setting controlling the sheet name used in Excel Reports.
    /// If the name is empty, the sheets are unnamed.
    /// If the name is too long, it would be truncated. e.g. For xls file format, the length is required within 31 characters
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_SheetName")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting SheetName { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting controlling whether to use default color palettes when exporting Excel report.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_UseDefaultPalette")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting UseDefaultPalette { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting controlling the orientation for pages in the Excel report.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_Orientation")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<PageOrientation> Orientation { get; set; } = new EnumDefaultExportSetting<PageOrientation>();

    /// <summary>
    ///  Gets or sets a default export setting controlling the paper size for pages in the report.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_PaperSize")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<PaperSize> PaperSize { get; set; } = new EnumDefaultExportSetting<PaperSize>();

    /// <summary>
    /// Gets or sets a default export setting specifying whether the row heights are automatically set when exporting to Excel.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_AutoRowHeight")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting AutoRowHeight { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting specifying whether to display grid lines when exporting to Excel.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_DisplayGridLines")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting DisplayGridLines { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets the pagination default export setting. 
    /// The option to show the entire content of a page in Excel instead of trying to force empty space.
    /// This export setting will always behave as if Pagination = True when Xls or Xlsx output specified. 
    /// </summary>
    /// <value>
    /// The pagination.
    /// </value>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_Pagination")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting Pagination { get; set; } = new BoolDefaultExportSetting();


  }
  /// <summary>
  /// File format export settings page
  /// </summary>
  public class XlsExportSettings : BaseXlsFullExportSettings
  {
    /// <summary>
    /// Gets or sets the default export setting specifying the file format of the exported file.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsExportSettings_FileFormat")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<FileFormats> FileFormat { get; set; } = new EnumDefaultExportSetting<FileFormats>();

    /// <summary>
    /// Xls index file format option.
    /// </summary>
    public enum FileFormats
    {
      /// <summary>
      /// Excel 97 Plus file format.
      /// </summary>
      Xls97Plus
    }
  }
  /// <summary>
  /// Xlsx export setting method.
  /// </summary>
  public class XlsxExportSettings : BaseXlsFullExportSettings
  {
    /// <summary>
    /// Gets or sets the default export setting listing the author name into the Excel properties.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxExportSettings_Author")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting Author { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets the title listed in the Excel properties.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxExportSettings_Title")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting Title { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets the category listed in the Excel properties.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxExportSettings_Categories")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting Categories { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets open xml output format.
    /// </summary>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxExportSettings_OutputFormat")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<OutputFormats> OutputFormat { get; set; } = new EnumDefaultExportSetting<OutputFormats>();

    /// <summary>
    /// Gets or sets default export setting that specify whether to compress the Xlsx file.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxExportSettings_UseCompression")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting UseCompression { get; set; } = new BoolDefaultExportSetting();


    /// <summary>
    /// Gets or sets a default export setting indicating the Xlsx file format.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxExportSettings_OpenXmlStandard")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<OpenXmlStandard> OpenXmlStandard { get; set; } = new EnumDefaultExportSetting<OpenXmlStandard>();


    /// <summary>
    /// Excel open xml output format.
    /// </summary>
    public enum OutputFormats
    {
      /// <summary>
      /// Excel .xlsx file.
      /// </summary>
      OpenXmlTransitional,

      /// <summary>
      /// Excel .xlsx file in Strict.
      /// </summary>
      OpenXmlStrict,
    }
  }

  /// <summary>
  /// Export setting for data only export.
  /// </summary>
  public class XlsxDataExportSettings : BaseExportSettings
  {
    /// <summary>
    /// Gets or sets the default export setting listing the author name into the Excel properties.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxDataExportSettings_Author")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting Author { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets the title listed in the Excel properties.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxDataExportSettings_Title")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting Title { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets the category listed in the Excel properties.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxDataExportSettings_Categories")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public StringDefaultExportSetting Categories { get; set; } = new StringDefaultExportSetting();

    /// <summary>
    /// Gets or sets a setting for allow images export.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxDataExportSettings_AllowImages")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting AllowImages { get; set; } = new BoolDefaultExportSetting();
       

    /// <summary>
    /// Gets or sets default export setting that specify whether to compress the Xlsx file.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxDataExportSettings_UseCompression")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting UseCompression { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting specifying whether the row heights are automatically set when exporting to Excel.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxDataExportSettings_AutoRowsHeight")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public BoolDefaultExportSetting AutoRowsHeight { get; set; } = new BoolDefaultExportSetting();

    /// <summary>
    /// Gets or sets a default export setting indicating the Xlsx file format.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XlsxDataExportSettings_OpenXmlStandard")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<OpenXmlStandard> OpenXmlStandard { get; set; } = new EnumDefaultExportSetting<OpenXmlStandard>();
  }

  /// <summary>
  /// Export settings for Xml format
  /// </summary>
  public class XmlExportSettings : BaseExportSettings
  {
    /// <summary>
    /// Encoding types
    /// </summary>
    public enum Encodings
    {
      /// <summary>
      /// UTF-8 encoding format.
      /// </summary>
      [Description("UTF-8")] UTF_8,
      /// <summary>
      /// US-ASCII encoding format.
      /// </summary>
      ASCII,
      /// <summary>
      /// UTF-16 encoding format.
      /// </summary>
      Unicode
    }
    /// <summary>
    /// Gets or sets the default export setting controlling the encoding used when exporting pages to xml.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSettings_XmlExportSettings_Encoding")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    public EnumDefaultExportSetting<Encodings> Encoding { get; set; } = new EnumDefaultExportSetting<Encodings>();
  }
  /// <summary>
  /// DefaultExportSetting base
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  [SuppressMessage("Design", "CA1041:Provide ObsoleteAttribute message", 
    Justification = "M:ToString is not obsolete")]
  public abstract class DefaultExportSetting: IJsonSerializable
  {
    /// <summary>
    /// Convert object to JSON
    /// </summary>
    /// <returns></returns>
    public abstract string ToJson();

    /// <summary>
    /// Determines whether the control should be shown. Default is true.
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_DefaultExportSetting_Visible")]
    [NotifyParentProperty(true)]
    [DefaultValue(true)]
    public bool Visible { get; set; } = true;

    /// <summary>
    /// Returns an empty string
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // This returns an empty string instead of the type name. With ExpandableObjectConverter on
      // the class, the collapsed row in a property grid then shows blank text rather than the full
      // type name.
      return string.Empty;
    }
  }

  /// <summary>
  /// Boolean default export setting
  /// </summary>
  public class BoolDefaultExportSetting : DefaultExportSetting
  {
    /// <summary>
    /// Value of setting
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_BoolDefaultExportSetting_Value")]
    [NotifyParentProperty(true)]
    [DefaultValue(null)]
    public bool? Value { get; set; }

    /// <summary>
    /// Convert to Json
    /// </summary>
    /// <returns></returns>
    public override string ToJson()
    {
      // Visible is emitted first and always, so the browser can rely on the "visible" key even
      // when no value is preset. bool.ToString() yields "True" or "False". Lowering the case turns
      // that into the JSON literals true and false, which a JSON parser accepts; the capitalised
      // form would make the object unparseable.
      string result = "{\"visible\": " + Visible.ToString().ToLower();

      // A null Value means no default was preset. The "value" key is left out entirely rather than
      // written as null, so the client can tell "not set" apart from an explicit false. For
      // example, Visible = true with Value = null gives {"visible": true}. Visible = false with
      // Value = false gives {"visible": false,"value": false}.
      if (Value != null)
      {
        // Value is non-null here, so ToString() on the nullable gives "True" or "False". It is
        // lowered for the same reason as Visible. The leading comma is only needed because the
        // "visible" key is always written before it.
        result = result + ",\"value\": " + Value.ToString().ToLower();
      }
      // The closing brace is added in both branches, so the object stays balanced whether or not
      // "value" was written.
      result += "}";
      // An example of the full output is {"visible": true,"value": true}. Exactly one space
      // follows each colon's key "visible", and none follows the comma.
      return result;
    }
  }

  /// <summary>
  /// String default export setting
  /// </summary>
  public class StringDefaultExportSetting : DefaultExportSetting
  {
    /// <summary>
    /// Value of setting
    /// </summary>
    /// <PropertyCategory>Export</PropertyCategory>
    [LocalizedDescription("Properties_StringDefaultExportSetting_Value")]
    [NotifyParentProperty(true)]
    [DefaultValue(null)]
    public string Value { get; set; }

    /// <summary>
    /// Convert it to JSON
    /// </summary>
    /// <returns></returns>
    public override string ToJson()
    {
      // This is built the same way as the boolean setting. The "visible" key is always present and
      // always first, written as a lowercase JSON literal.
      string result = "{\"visible\": " + Visible.ToString().ToLower();

      // Only null omits the key. An empty string is still written, as "value": "", so an
      // explicitly empty default reaches the client as a value rather than as "not set".
      if (Value != null)
      {
        // JavaScriptStringEncode escapes quotes, backslashes and control characters, but this
        // overload does not add surrounding quotes. The quotes are therefore written here by hand.
        // Without the encoding, a value containing a double quote would end the JSON string early.
        // For example, Value = a"b becomes "value": "a\"b".
        result = result + ",\"value\": \"" + HttpUtility.JavaScriptStringEncode(Value) + "\"";
      }
      // The object is closed the same way whether or not "value" was appended.
      result += "}";
      // The result is a single JSON object with no trailing whitespace. Callers may concatenate it
      // into a larger JSON document.
      return result;
    }
  }
}
