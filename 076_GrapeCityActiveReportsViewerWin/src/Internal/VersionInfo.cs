/*
 * A four-part version and the matching three-part package version, as constants.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	/// <summary>
	/// version info 
	/// </summary>
	internal static class VersionInfo
	{
		public const string Version = "20.2.1.0";

		public const string PackageVersion = "20.2.1";
	}
}
