/*
 * Build version constants: a four-part version and a shorter three-part package version.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class BuildInfo
	{
		public const string Version = "18.3.0.0";
		public const string PackageVersion = "18.3.0";
	}
}
