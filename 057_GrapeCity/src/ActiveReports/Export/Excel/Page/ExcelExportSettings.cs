using System.Collections.Specialized;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
  /// <summary>
  /// Settings, which will be applied when exporting &lt;report&gt; to Excel file.
  /// </summary>
  public class ExcelExportSettings
  {
    /// <summary>
    /// Specifies the value for the DPI of the X axis. The default value is 96.
    /// </summary>
    public float DpiX = DpiDefault;
    /// <summary>
    /// Specifies the value for the DPI of the Y axis. The default value is 96.
    /// </summary>
    public float DpiY = DpiDefault;
    /// <summary>
    /// Both DPI fields default to 96 through this shared constant.
    /// </summary>
    private const float DpiDefault = 96;

    /// <summary>
    /// Value indicating whether the generated Xlsx string should be compressed or not.
    /// </summary>
    public bool UseCompression = false;

    /// <summary>
    /// Specifies the format of the Excel file.
    /// </summary>
    public ExcelOutputFormat OutputFormat = ExcelOutputFormat.OpenXmlTransitional;

    /// <summary>
    /// Settings, which are used to protect the document.
    /// </summary>
    public ExcelSecuritySettings Security;

    /// <summary>
    /// Name of the first sheet when using BIFF2 report format.
    /// </summary>
    public string SheetName = "Sheet";
    /// <summary>
    /// Specifies whether to create more than one sheets when rendering XLSX.
    /// </summary>
    [System.Obsolete("Use SheetMode instead.")]
    public bool MultiSheet = false;
    /// <summary>
    /// Indicates how the report content is distributed into the Excel file worksheets.
    /// </summary>
    public SheetMode SheetMode = SheetMode.SingleSheet;

    /// <summary>
    /// Indicates whether Excel should use the default color palette instead of the color palette stored in the workbook itself.
    /// </summary>
    public bool UseDefaultPalette = false;

    /// <summary>
    /// Page settings which will be applied to the sheets that are rendered from data regions.
    /// </summary>
    public ExcelPageSettings PageSettings;

    /// <summary>
    /// The normalized height of a layout page when the rendering target is PageData or the report has detected early evaluation of Total functions.
    /// </summary>
    public float LayoutPageHeight = 0;

    /// <summary>
    /// Indicates the <see cref="TargetDeviceKind">target device</see> that will be used in <see cref="GrapeCity.ActiveReports.Layout.LayoutEngine"/>
    /// when building the <see cref="GrapeCity.ActiveReports.Extensibility.Layout.ReportLayout">layout</see>.
    /// </summary>
    public TargetDeviceKind Target = TargetDeviceKind.Print;

    /// <summary>
    /// Value indicating whether toggle mode is enabled or not.
    /// </summary>
    public bool EnableToggles = false;

    /// <summary>
    /// Value indicating whether the right-to-left text and cell direction is used.
    /// </summary>
    public bool RightToLeft = false;

    /// <summary>
    /// Value indicating whether the export is qualified as a pagination export or a data export.
    /// </summary>
    public LayoutMode LayoutMode = LayoutMode.Paginated;

    /// <summary>
    /// The name of the author of the file, it is written in the Excel file.
    /// </summary>
    public string Author;

    /// <summary>
    /// The title of the file, it is written in the Excel file.
    /// </summary>
    public string Title;

    /// <summary>
    /// The categories of the file, it is written in the Excel file.
    /// </summary>
    public string Categories;

    /// <summary>
    /// Constructor for ExcelExportSettings.
    /// </summary>
    public ExcelExportSettings()
    {
      Security = new ExcelSecuritySettings();
      PageSettings = new ExcelPageSettings();
    }

    /// <summary>
    /// Constructor for ExcelExportSettings.
    /// </summary>
    /// <param name="settings">Settings for export.</param>
    public ExcelExportSettings(NameValueCollection settings) : this()
    {
      settings = settings ?? new NameValueCollection();
      // Values from the collection override the defaults set by the parameterless constructor; a
      // null collection leaves every default in place.
      settings.ApplyTo(this, true, true);

#pragma warning disable 618
      // The obsolete MultiSheet flag maps to PagePerSheet only when SheetMode was not given
      // explicitly, so an explicit SheetMode always wins.
      if (MultiSheet && !settings.AllKeys.Contains(nameof(SheetMode)))
      {
        SheetMode = SheetMode.PagePerSheet;
      }
#pragma warning restore 618
    }
  }
}
