namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Usage of a blip store entry.
    /// </summary>
    internal enum MSOBLIPUSAGE : byte
    {
        msoblipUsageDefault = 0,
        msoblipUsageTexture = 1
    }
}
