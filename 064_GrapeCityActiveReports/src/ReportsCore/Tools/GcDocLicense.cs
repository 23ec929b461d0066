/*
 * Exposes a license key string as an internal compile-time constant.
 */
namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	internal static class GcDocLicense
	{
		internal const string LicenseKey = "LICENSE_KEY_PLACEHOLDER";
	}
}
