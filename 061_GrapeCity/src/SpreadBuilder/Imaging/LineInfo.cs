using System.Drawing;

namespace GrapeCity.SpreadBuilder.Imaging
{
    /// <summary>
    /// A floating line added to a sheet: its two anchor cells with offsets, direction, style and
    /// arrowheads.
    /// </summary>
    public class LineInfo
    {
        public int ColumnLeft;
        public short dxL;
        public int RowTop;
        public short dyT;
        public int ColumnRight;
        public short dxR;
        public int RowBottom;
        public short dyB;
        public ObjectDirection iQu;
        public int Weight;
        public LineStyles Style;
        public Color Color = Color.Black;
        public bool fAuto;
        public SBFloatingMoveType MoveType;
        public LineArrowHeadStyles StartAHStyle;
        public LineArrowHeadStyles EndAHStyle;
        public LineArrowHeadWidths StartAHWidth;
        public LineArrowHeadWidths EndAHWidth;
        public LineArrowHeadLengths StartAHLength;
        public LineArrowHeadLengths EndAHLength;
    }
}
