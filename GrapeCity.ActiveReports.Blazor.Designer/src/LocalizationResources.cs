using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Configures javascript translator resource for particular language
  /// </summary>
  public class LocalizationResources
  {
    /// <summary>
    /// Determines the language of the localization resource.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Language { get; set; }
    /// <summary>
    /// Determines the javascript translator resource for the specified language.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Resources { get; set; }
  }
}
