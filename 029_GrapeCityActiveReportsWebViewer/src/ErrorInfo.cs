namespace GrapeCity.ActiveReports.Web.Viewer
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Text.Json.Serialization;

  /// <summary>
  /// A class that represents the error information and the data.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ErrorInfo
  {
    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    [JsonPropertyName("errorMessage")]
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Gets or sets the error code.
    /// </summary>
    [JsonPropertyName("errorCode")]
    public string ErrorCode { get; set; }

    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    [JsonPropertyName("errorData")]
    public List<string> ErrorData { get; set; }
  }
}
