namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// A floating line of a sheet as the writers need it: its OBJ record parts, arrowheads, the
    /// exact style, weight and colour, and the drawing properties built for it.
    /// </summary>
    internal sealed class LineObject
    {
        public AnchorRecord head = new AnchorRecord();
        public LineTailRecord tail = new LineTailRecord();
        public LineArrowHeads ah = new LineArrowHeads();
        public int biff8lineweight;
        public int biff8linestyle;
        public PaletteColor biff8linecolor;
        public ushort colorIndex;
        public byte[] MsofbtOPT;

        /// <summary>
        /// Size of the drawing properties with their 8-byte header, as the writer stores it.
        /// </summary>
        public int MsofbtOPTSize;

        public bool hasstartAH()
        {
            return ah.hasstart;
        }

        public bool hasendAH()
        {
            return ah.hasend;
        }
    }
}
