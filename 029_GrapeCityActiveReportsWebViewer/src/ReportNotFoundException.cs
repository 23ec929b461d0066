namespace GrapeCity.ActiveReports.Web.Viewer
{
  using System;

  /// <summary>
  /// The exception that is thrown when the report id could not be found by <see cref="IReportsService"/>
  /// </summary>
  public class ReportNotFoundException : Exception
  {
    private const string message = "Report not found.";

    /// <summary>
    /// Gets the report id
    /// </summary>
    public string Report { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportNotFoundException"/> class.
    /// </summary>
    public ReportNotFoundException(string report) : base(message)
    {
      // Stores the id only. This overload leaves Data untouched, so the id does not appear in
      // ErrorData.
      Report = report;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportNotFoundException"/> class.
    /// </summary>
    public ReportNotFoundException(string report, Exception innerException) : base(message, innerException)
    {
      // This overload also copies the id into Data, so GetErrorInfo reports it in ErrorData.
      Data[nameof(Report)] = Report = report;
    }
  }
}
