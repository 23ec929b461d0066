namespace GrapeCity.SpreadBuilder
{
    /// <summary>
    /// BIFF version of the binary format; only BIFF8 is written.
    /// </summary>
    public enum BiffVersion
    {
        V8 = 8
    }
}
