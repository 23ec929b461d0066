/*
 * Holds a license key string as an internal constant for GDI rendering code.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Rendering
{
    internal static class GdiLicenseKeys
    {
        internal const string LicenseKey = "YOUR-LICENSE-KEY";
    }
}
