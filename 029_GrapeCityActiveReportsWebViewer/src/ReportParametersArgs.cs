namespace GrapeCity.ActiveReports.Web.Viewer
{
  /// <summary>
  /// Represents the report id and the parameter values passed for the report.
  /// </summary>
  public sealed class ReportParametersArgs
  {
    /// <summary>
    /// The id of the report.
    /// </summary>
    public string ReportId { get; }

    /// <summary>
    /// The parameter values of the report.
    /// </summary>
    public ParameterValue[] Parameters { get; }

    /// <summary>
    /// Internal, so only this assembly creates it. The parameters array is stored by reference, not
    /// copied.
    /// </summary>
    internal ReportParametersArgs(string reportId, ParameterValue[] parameters)
    {
      ReportId = reportId;
      Parameters = parameters;
    }
  }
}
