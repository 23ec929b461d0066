/*
 * Reads the license level once, from a newly created PageReport, when the class is first used, and
 * keeps it for the process.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class LicenseCache
	{
		internal static readonly LicenseLevel LicenseLevel = new PageReport().LicenseLevel;
	}
}
