/*
 * Holds the license key string as a compile-time constant for this export assembly.
 */
namespace GrapeCity.ActiveReports.Export.Xml.Internal {
    internal static class LicenseInfo {
        internal const string LicenseKey = @"LICENSE_KEY_PLACEHOLDER";
    }
}
