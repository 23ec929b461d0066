/*
 * Turns a page report into a data-engine report definition by building the builder context around
 * it.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class ReportBuilderHelper
	{
		public static GrapeCity.Enterprise.Data.DataEngine.Definitions.Report BuildReport(PageReport report, ReportStore reportStore = null)
		{
			// Subreport info is read null-safely. A store passed in by the caller is reused;
			// otherwise one is made from the report and its resource locator. The subreport
			// service then shares that same store.
			SubreportsInfo subreportsInfo = report?.Document?.Data?.Subreports;
			reportStore = reportStore ?? new ReportStore(report.Report, report.ResourceLocator);
			var subreportService = new SubreportService(report.Report, reportStore, subreportsInfo);
			// No style sheet service is passed to the context.
			return ReportBuilder.Build(new ReportBuilder.Context(report.Report, report.ResourceLocator, reportStore, subreportService, (IStyleSheetService)null), report.Report, true);
		}
	}
}
