namespace GrapeCity.ActiveReports.AI.Web.Configuration;

/// <summary>
/// Specifies configuration options for AI reporting features.
/// </summary>
public sealed class AIReportingOptions
{
    /// <summary>
    /// Gets or sets the API endpoint URL used for AI reporting requests.
    /// </summary>
    public string ApiEndPoint { get; set; } = "/api/reporting/ai";
}
