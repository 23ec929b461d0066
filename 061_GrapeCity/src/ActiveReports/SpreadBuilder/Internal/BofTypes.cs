namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Substream types of a BIFF8 BOF record.
    /// </summary>
    internal enum BofTypes : ushort
    {
        WORKBOOKGLOBALS = 0x0005,
        VBMODULE = 0x0006,
        WORKSHEET = 0x0010,
        CHART = 0x0020,
        MACROSHEET = 0x0040,
        WORKSPACEFILE = 0x0100
    }
}
