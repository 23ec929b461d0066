internal static class VersionInfo
{
	public const string PackageVersion = "19.3.0";

	public const string Version = PackageVersion + ".0";
}
