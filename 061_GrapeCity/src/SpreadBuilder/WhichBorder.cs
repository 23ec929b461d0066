namespace GrapeCity.SpreadBuilder
{
    /// <summary>
    /// One border of a cell.
    /// </summary>
    internal enum WhichBorder
    {
        Left,
        Right,
        Top,
        Bottom,
        Diagonal
    }
}
