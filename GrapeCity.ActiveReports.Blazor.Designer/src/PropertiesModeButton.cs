using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Determines if the Advanced Properties Mode button appears in the designer toolbar.
  /// </summary>
  public class PropertiesModeButton
  {
    /// <summary>
    /// Determines if the Advanced Properties Mode button appears in the designer toolbar.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? Visible { get; set; }
  }
}
