/// <summary>
/// Holds the package version and the matching four-part version as compile-time constants.
/// </summary>
internal static class VersionInfo
{
	public const string PackageVersion = "20.2.1";

	public const string Version = "20.2.1.0";
}
