/*
 * Holds constant product identity strings and lets four companion assemblies reach this assembly's
 * internal members.
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SyneNor.CLI")]
[assembly: InternalsVisibleTo("SyneNor.GC")]
[assembly: InternalsVisibleTo("SyneNor.Updater")]
[assembly: InternalsVisibleTo("SyneNor.VerTool")]

/// <summary>
/// These are const, so assemblies reading them compile the literals in and must be rebuilt after
/// any change.
/// </summary>
internal static class ClientInfo {
    public const string ProductName = "SyneNor";
    public const string ProductVersion = "1.4.1";
    public const string RevisionCode = "A2";
    public const string BuildCode = "1F";
    public const string RegionCode = "PZ";
}
