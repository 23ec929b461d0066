/*
 * Holds a single internal string constant named LicenseKey.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal static class GcLicenseKeys
	{
		internal const string LicenseKey = "<license-key>";
	}
}
