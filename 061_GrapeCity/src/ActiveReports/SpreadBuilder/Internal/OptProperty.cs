namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// One entry of a drawing shape's property table: property id, blip-id and complex flags, and
    /// the value (or the size of the complex data).
    /// </summary>
    internal sealed class OptProperty
    {
        public ushort pid;
        public bool fBid;
        public bool fComplex;
        public uint op;
    }
}
