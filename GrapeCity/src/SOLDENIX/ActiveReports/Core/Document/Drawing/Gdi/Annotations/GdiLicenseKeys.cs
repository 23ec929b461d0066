/*
 * Holds one internal string constant named LicenseKey, matching GcLicenseKeys but in another
 * namespace.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	internal static class GdiLicenseKeys
	{
		internal const string LicenseKey = "<license-key>";
	}
}
