/*
 * Resolves report parts by name or from a part item, and exposes the report and resource locator
 * it works with.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IReportPartResolver
	{
		ReportItem GetReportPartItem(PartItem partItem);

		ResourceLocator ResourceLocator { get; }

		Report Report { get; }

		ReportPart GetReportPart(string name);
	}
}
