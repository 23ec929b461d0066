/// <summary>
/// Assembly version in four parts and package version in three.
/// </summary>
internal static class VersionInfo
{
    public const string Version = "20.2.1.0";
    public const string PackageVersion = "20.2.1";
}
