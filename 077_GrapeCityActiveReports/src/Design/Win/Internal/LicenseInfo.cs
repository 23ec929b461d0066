/*
 * Reads the license level once, when the type initializes, from a newly created PageReport, and
 * keeps it for later reads.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class LicenseInfo
	{
		internal static readonly LicenseLevel LicenseLevel = new PageReport().LicenseLevel;
	}
}
