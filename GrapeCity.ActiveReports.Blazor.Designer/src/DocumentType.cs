using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Specifies the report/dashboard types.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum DocumentType
  {
    /// <summary>
    /// Specifies that the document should be a report.
    /// </summary>
    report,
    /// <summary>
    /// Specifies that the report should be an Ultimate Dashboard.
    /// </summary>
    dashboard
  }
}
