/*
 * Holds the license key as a string constant.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class LicenseConstants
	{
		internal const string LicenseKey = "YOUR_LICENSE_KEY";
	}
}
