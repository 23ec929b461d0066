namespace GrapeCity.SpreadBuilder.Style
{
    /// <summary>
    /// Which diagonals a cell draws; the values are the two BIFF8 XF diagonal bits (Down is top-left
    /// to bottom-right, Up is bottom-left to top-right).
    /// </summary>
    public enum BorderDiagonalStyles : byte
    {
        None = 0,
        Down = 1,
        Up = 2,
        Both = 3
    }
}
