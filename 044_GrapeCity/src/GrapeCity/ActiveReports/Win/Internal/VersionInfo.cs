/*
 * Holds the assembly version and its three-part package version as constants.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class VersionInfo
    {
        public const string Version = "20.2.2.0";
        public const string PackageVersion = "20.2.2";
    }
}
