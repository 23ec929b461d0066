namespace GrapeCity.ActiveReports.Export.Excel.Page
{
  /// <summary>
  /// Settings, which will be applied when exporting a report to XLSX file.
  /// </summary>
  public sealed class DataXlsxSettings
  {
    /// <summary>
    /// Makes the sheets and cell text run right to left; the value is passed to the visit context
    /// at export time.
    /// </summary>
    public bool RightToLeft { get; set; }

    /// <summary>
    /// Specifies whether to set cell height automatically to accommodate the longest string
    /// in that cell.
    /// </summary>
    public bool AutoRowsHeight { get; set; }

    /// <summary>
    /// Specifies the OpenXML file format. Transitional - uses the last format, Strict - uses the newer format.
    /// </summary>
    public OpenXmlStandard OpenXmlStandard { get; set; } = Excel.Page.OpenXmlStandard.Transitional;

    /// <summary>
    /// Specifies whether the generated Xlsx will be compressed or not.
    /// </summary>
    public bool UseCompression { get; set; } = true;

    /// <summary>
    /// Password to open the workbook.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// Specify the protector of the workbook.
    /// </summary>
    public string ProtectedBy { get; set; }

    /// <summary>
    /// Sets "Write Password" for protecting the workbook.
    /// </summary>
    public string WritePassword { get; set; }

    /// <summary>
    /// Sets whether the workbook should be opened as read-only by default.
    /// </summary>
    public bool ReadOnlyRecommended { get; set; }

    /// <summary>
    /// Specifies whether to create product images in the Excel file or not.
    /// </summary>
    public bool AllowImages { get; set; } = true;

    /// <summary>
    /// Message about too many rows in the rendered report.
    /// </summary>
    public string TooManyRowsMessage { get; set; }

    /// <summary>
    /// The name of the author of the workbook.
    /// </summary>
    public string Author { get; set; }

    /// <summary>
    /// The title of the workbook.
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// The categories of the workbook.
    /// </summary>
    public string Categories { get; set; }
  }
}
