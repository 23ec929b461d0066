/*
 * Viewer version constants; the compiler copies each value into the code that reads it.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
  internal static class ViewerVersionInfo
  {
    public const string Version = "18.3.0.0";
    public const string PackageVersion = "18.3.0";
  }
}
