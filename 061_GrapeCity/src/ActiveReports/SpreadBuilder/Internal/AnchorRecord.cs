namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Head of a BIFF8 OBJ record: object count, type, id and options, and the two anchor cells
    /// with their offsets.
    /// </summary>
    internal sealed class AnchorRecord
    {
        public uint cObj;
        public ushort OT;
        public ushort id;
        public ObjectOptionFlags grbit = new ObjectOptionFlags();
        public int colL;
        public short dxL;
        public int rwT;
        public short dyT;
        public int colR;
        public short dxR;
        public int rwB;
        public short dyB;
        public ushort cbMacro;
    }
}
