/*
 * Holds the license key string as a compile-time constant.
 */
namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	internal static class GcDocLicense
	{
		internal const string LicenseKey = "<LICENSE_KEY>";
	}
}
