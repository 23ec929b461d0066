/*
 * Holds the license key string as a compile-time constant.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal static class LicenseInfo2
	{
		internal const string LicenseKey = "<license-key>";
	}
}
