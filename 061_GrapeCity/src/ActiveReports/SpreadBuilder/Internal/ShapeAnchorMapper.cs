namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Maps the sheet's object settings to drawing shape bits: the flips of a line from its BIFF8
    /// direction (iqu 1 and 2 run right to left, 2 and 3 bottom to top), and the client anchor's
    /// move/size flag (0 moves and sizes with cells, 2 moves only, 3 neither).
    /// </summary>
    internal static class ShapeAnchorMapper
    {
        public static bool map_iqu_to_fFlipH(byte iqu)
        {
            return iqu == 1 || iqu == 2;
        }

        public static bool map_iqu_to_fFlipV(byte iqu)
        {
            return iqu == 2 || iqu == 3;
        }

        public static ushort transform_fmove_tobiff8(ObjectImage image)
        {
            return MoveFlags(image.head.grbit);
        }

        public static ushort transform_fmove_tobiff8(LineObject line)
        {
            return MoveFlags(line.head.grbit);
        }

        private static ushort MoveFlags(ObjectOptionFlags grbit)
        {
            if (grbit.fAutoSize)
                return 0;
            return (ushort)(grbit.fMove ? 2 : 3);
        }
    }
}
