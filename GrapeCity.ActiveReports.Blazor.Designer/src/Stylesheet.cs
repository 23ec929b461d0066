using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Configures the StyleSheet property and its events.
  /// </summary>
  public class Stylesheet
  {
    /// <summary>
    /// Determines if the user can modify the StyleSheet property and its events.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? CanModify { get; set; }
  }
}
