/// <summary>
/// Holds a four-part version string and its three-part package form.
/// </summary>
internal static class VersionInfo {
    public const string Version = "20.2.2.0";
    public const string PackageVersion = "20.2.2";
}
