/*
 * Holds one internal constant, LicenseKey, for code in this assembly.
 */
using GrapeCity.ActiveReports.License;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class LicenseInfo
	{
		internal const string LicenseKey = "<license-key>";
	}
}
