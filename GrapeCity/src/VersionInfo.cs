/// <summary>
/// Holds the assembly version and the shorter package version as compile-time constants.
/// </summary>
internal static class VersionInfo
{
    public const string Version = "18.3.0.0";
    public const string PackageVersion = "18.3.0";
}
