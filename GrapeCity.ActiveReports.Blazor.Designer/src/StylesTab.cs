using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Configures the Styles tab.
  /// </summary>
  public class StylesTab
  {
    /// <summary>
    /// Determines if the Styles tab appears in the Properties window.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? Visible { get; set; }
  }
}
