/*
 * Report version constants; code built against older values keeps them until it is rebuilt.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Win.Internal
{
  internal static class ReportVersionInfo
  {
    public const string Version = "18.3.0.0";
    public const string PackageVersion = "18.3.0";
  }
}
