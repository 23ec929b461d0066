/*
 * Holds the license key as a compile-time string constant.
 */
namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	internal static class LicenseConstants
	{
		internal const string LicenseKey = "YOUR-LICENSE-KEY";
	}
}
