/*
 * Holds the assembly version and package version strings as compile-time constants.
 */
namespace GrapeCity.ActiveReports.Export.Xml.Internal {
    internal static class BuildInfo {
        public const string Version = "20.2.1.0";
        public const string PackageVersion = "20.2.1";
    }
}
