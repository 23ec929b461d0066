using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;

namespace GrapeCity.ActiveReports.Internal;

internal static class PageReportBuilder
{
	/// <summary>
	/// Builds data engine report definition from AR 18 report definition.
	/// </summary>
	/// <param name="report">Page Report.</param>
	/// <param name="store">Report store used in interactive sort to hold subreports data. If null is passed, internal store will be created and used.</param>
	/// <returns>Data engine report definition.</returns>
	public static Report BuildReport(PageReport report, ReportStore? store = null)
	{
		// Null report, document or data yield null subreport info rather than an exception.
		var subreportsInfo = report?.Document?.Data?.Subreports;
		// A supplied store is kept as passed; otherwise one is built from the report, and a null
		// report fails at this point.
		store ??= new ReportStore(report!.Report, report.ResourceLocator);
		var subreportsData = new SubreportService(report!.Report, store, subreportsInfo);
		// The same store is shared by the subreport service and the build context, so subreport
		// data lives in one place.
		return ReportBuilder.Build(new ReportBuilder.Context(report.Report, report.ResourceLocator, store, subreportsData), report.Report, true);
	}
}
