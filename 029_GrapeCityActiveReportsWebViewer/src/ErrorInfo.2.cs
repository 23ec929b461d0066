/*
 * Data sent to the client as JSON when a viewer request fails, with camelCase property names set
 * by JsonPropertyName; ExceptionExtension.GetErrorInfo fills it from an exception.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Web.Viewer
{
    /// <summary> Internal.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ErrorInfo
    {
        [JsonPropertyName("errorMessage")]
        public string ErrorMessage { get; set; }
        [JsonPropertyName("errorCode")]
        public string ErrorCode { get; set; }
        [JsonPropertyName("errorData")]
        public List<string> ErrorData { get; set; }
    }
}
