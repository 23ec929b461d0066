/*
 * Holds a license key string as an internal constant for this namespace.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc.Bitmaps
{
    internal static class GcLicenseKeys
    {
        internal const string LicenseKey = "YOUR-LICENSE-KEY";
    }
}
