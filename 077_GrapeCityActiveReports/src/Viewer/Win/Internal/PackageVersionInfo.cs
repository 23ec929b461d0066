namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	/// <summary>
	/// Holds the same values as VersionInfo and ReleaseVersionInfo; change all three together.
	/// </summary>
	internal static class PackageVersionInfo
	{
		public const string Version = "19.3.0.0";
		public const string PackageVersion = "19.3.0";
	}
}
