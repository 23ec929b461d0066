namespace GrapeCity.SpreadBuilder.Style
{
    /// <summary>
    /// Horizontal alignment of a cell; the values are those of the XF record, so a cell's alignment
    /// property casts to and from XFRecord8_hAlignments.
    /// </summary>
    public enum HorzAlignments : short
    {
        General = 0,
        Left = 1,
        Center = 2,
        Right = 3,
        Fill = 4,
        Justify = 5
    }
}
