namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	/// <summary>
	/// Version is PackageVersion with a fourth part: 19.3.0 plus .0.
	/// </summary>
	internal static class VersionInfo
	{
		public const string Version = "19.3.0.0";
        public const string PackageVersion = "19.3.0";   
	}
}
