using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Represents the delegate to resolve external login credentials for a report.
    /// </summary>
    /// <param name="dataSource"><see cref="PageReportModel.DataSource"/> to resolve credentials for.</param>
    /// <param name="reportName">The name of the report file or a full path. Use either <see cref="Layout.IReportInfoService.AbsoluteName"/> or <see cref="Layout.IReportInfoService.ReportName"/>. For reports without names use an empty string.</param>
    /// <returns>The login and password.</returns>
    public delegate LoginPasswordCredentials ResolveCredentials(DataSource dataSource, string reportName);
}
