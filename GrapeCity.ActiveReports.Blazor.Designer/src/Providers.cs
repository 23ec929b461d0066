using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Blazor.Designer.I;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Specifies a list of supported data providers.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum Providers
  {
    /// <summary>
    /// Specifies the data provider type as SQL.
    /// </summary>
    SQL,
    /// <summary>
    /// Specifies the data provider type as OLEDB.
    /// </summary>
    OLEDB,
    /// <summary>
    /// Specifies the data provider type as ODBC.
    /// </summary>
    ODBC,
    /// <summary>
    /// Specifies the data provider type as JSON.
    /// </summary>
    JSON,
    /// <summary>
    /// Specifies the data provider type as CSV.
    /// </summary>
    CSV,
    /// <summary>
    /// Specifies the data provider type as XML.
    /// </summary>
    XML
  }
}
