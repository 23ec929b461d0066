/// <summary>
/// Holds the assembly version and the shorter NuGet package version as constants.
/// </summary>
internal static class VersionInfo
{
	public const string Version = "20.2.1.0";

	public const string PackageVersion = "20.2.1";
}
