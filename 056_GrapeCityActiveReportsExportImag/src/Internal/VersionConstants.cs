/*
 * Holds the assembly version and its shorter package version string.
 */
namespace GrapeCity.ActiveReports.Export.Image.Win.Internal
{
    internal static class VersionConstants
    {
        public const string Version = "20.2.1.0";

        public const string PackageVersion = "20.2.1";
    }
}
