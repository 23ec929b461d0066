using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Blazor.Designer.I;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Specifies the report/dashboard file types support by {{DesignerName}}.
  /// </summary>
  [JsonConverter(typeof(SupportedDocumentTypeConverter))]
  public enum SupportedDocumentType
  {
    /// <summary>
    /// Specifies that the report should be a CPL report.
    /// </summary>
    cpl,
    /// <summary>
    /// Specifies that the report should be an MSL report.
    /// </summary>
    msl,
    /// <summary>
    /// Specifies that the report should be an Ultimate Dashboard.
    /// </summary>
    dashboard,
    /// <summary>
    /// Specifies that the report should be an FPL report.
    /// </summary>
    fpl,
    /// <summary>
    /// Specifies that the report should be an RPX report.
    /// </summary>
    rpx
  }
}
