/*
 * Builds a data-engine report definition from a PageReport by assembling a builder context. The
 * context holds a report store, a subreport service over the document's subreport data, and the
 * report's resource locator.
 */
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Subreports;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
  internal static class ReportDef
  {
    public static GrapeCity.Enterprise.Data.DataEngine.Definitions.Report Of(PageReport report, ReportStore reportStore = null)
    {
      var subreportsInfo = report?.Document?.Data?.Subreports;
      // A supplied store is used as is. Otherwise a new store is built from the report definition
      // and its resource locator.
      reportStore = reportStore ?? new ReportStore(report.Report, report.ResourceLocator);
      var subreportService = new SubreportService(report.Report, reportStore, subreportsInfo);
      var context = new ReportBuilder.Context(report.Report, report.ResourceLocator, reportStore, subreportService, null);
      return ReportBuilder.Build(context, report.Report, true);
    }
  }
}
