/*
 * Holds the licence key string used inside this assembly.
 */
namespace GrapeCity.ActiveReports.Export.Image.Win.Internal
{
    internal static class LicenseConstants
    {
        internal const string LicenseKey = "<license-key>";
    }
}
