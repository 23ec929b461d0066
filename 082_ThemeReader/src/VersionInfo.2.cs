/*
 * Feeds the file, assembly and informational version attributes from two constants, so all three
 * stay in step.
 */
using System.Reflection;

[assembly: AssemblyFileVersion(VersionInfo.Version)]
[assembly: AssemblyVersion(VersionInfo.Version)]
[assembly: AssemblyInformationalVersion(VersionInfo.PackageVersion)]
internal static class VersionInfo
{
    public const string Version = "20.2.1.0";
    public const string PackageVersion = "20.2.1";
}
