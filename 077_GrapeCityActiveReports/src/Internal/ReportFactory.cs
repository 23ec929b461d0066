/*
 * Builds the data-engine Report definition for a PageReport by putting a report store, a subreport
 * service and a null style-sheet service into a ReportBuilder context.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class ReportFactory
	{
		public static GrapeCity.Enterprise.Data.DataEngine.Definitions.Report Of(PageReport report, ReportStore store = null)
		{
			var subrpts = report?.Document?.Data?.Subreports;
			// A store passed in by the caller is reused; otherwise one is created from the report
			// definition and its resource locator.
			store = store ?? new ReportStore(report.Report, report.ResourceLocator);
			var s = new SubreportService(report.Report, store, subrpts);
			return ReportBuilder.Build(
				new ReportBuilder.Context(report.Report, report.ResourceLocator, store, s, (IStyleSheetService)null), report.Report, true);
		}
	}
}
