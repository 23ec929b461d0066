/*
 * Holds the designer assembly version and package version as compile-time constants.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Win.Internal
{
  internal static class DesignVersionInfo
  {
    public const string Version = "18.3.0.0";
    public const string PackageVersion = "18.3.0";
  }
}
