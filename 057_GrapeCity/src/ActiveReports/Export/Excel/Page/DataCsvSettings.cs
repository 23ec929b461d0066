namespace GrapeCity.ActiveReports.Export.Excel.Page
{
  /// <summary>
  /// Settings, which will be applied when exporting a report to CSV (comma separated values) file.
  /// </summary>
  public sealed class DataCsvSettings
  {
    /// <summary>
    /// Specifies whether to apply column headers or not.
    /// </summary>
    public bool NoHeader { get; set; }

    /// <summary>
    /// Specifies the delimiter of columns.
    /// </summary>
    public string ColumnsDelimiter { get; set; } = ",";

    /// <summary>
    /// Specifies the delimiter of rows.
    /// </summary>
    public string RowsDelimiter { get; set; } = "\r\n";

    /// <summary>
    /// The symbol, which wraps quoted strings.
    /// </summary>
    public string QuotationSymbol { get; set; } = "\"";

    /// <summary>
    /// Indicates the associated <see href="https://docs.microsoft.com/en-us/dotnet/standard/base-types/custom-date-and-time-format-strings">date format string</see> that will be used to format the text cell if its value is numeric and represent a date/time value.
    /// </summary>
    public string DateTimeFormat { get; set; } = string.Empty;

    /// <summary>
    /// Indicates the associated <see href="https://docs.microsoft.com/en-us/dotnet/standard/base-types/custom-numeric-format-strings">numeric format string</see> that will be used to format the text cell if its value is numeric.
    /// </summary>
    public string NumericFormat { get; set; } = string.Empty;
  }
}
