using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Specifies the {{DesignerName}} styling settings.
  /// </summary>
  public class StylesSettings
  {
    /// <summary>
    /// Settings that configure the Styles tab.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public StylesTab? StylesTab { get; set; }
    /// <summary>
    /// Settings that configure the StyleSheet.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Stylesheet? Stylesheet { get; set; }
  }
}
