namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	/// <summary>
	/// Holds the same values as VersionInfo and PackageVersionInfo; change all three together.
	/// </summary>
	internal static class ReleaseVersionInfo
	{
		public const string Version = "19.3.0.0";
		public const string PackageVersion = "19.3.0";
	}
}
