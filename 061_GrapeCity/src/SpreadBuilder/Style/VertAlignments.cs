namespace GrapeCity.SpreadBuilder.Style
{
    /// <summary>
    /// Vertical alignment of a cell; the values are those of the XF record (XFRecord8_vAlignments).
    /// </summary>
    public enum VertAlignments : short
    {
        Top = 0,
        Middle = 1,
        Bottom = 2,
        Justify = 3
    }
}
