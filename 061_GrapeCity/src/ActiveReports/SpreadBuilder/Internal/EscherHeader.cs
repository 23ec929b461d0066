namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Header of an Office drawing record: version (4 bits), instance (12 bits), record type and
    /// the length of the data that follows.
    /// </summary>
    internal sealed class EscherHeader
    {
        public ushort ver;
        public ushort inst;
        public ushort fbt;
        public uint cbLength;
    }
}
