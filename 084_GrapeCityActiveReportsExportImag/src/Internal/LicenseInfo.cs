/*
 * Exposes the license key string as a compile-time constant.
 */
namespace GrapeCity.ActiveReports.Export.Image.Internal
{
	internal static class LicenseInfo
	{
		internal const string LicenseKey = "<LICENSE_KEY>";
	}
}
