/*
 * Holds the viewer assembly version and package version as compile-time constants.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
  internal static class ViewerPackageVersionInfo
  {
    public const string Version = "18.3.0.0";
    public const string PackageVersion = "18.3.0";
  }
}
