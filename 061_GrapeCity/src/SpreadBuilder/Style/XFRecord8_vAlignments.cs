namespace GrapeCity.SpreadBuilder.Style
{
    /// <summary>
    /// Vertical alignment as the BIFF8 XF record stores it.
    /// </summary>
    public enum XFRecord8_vAlignments : ushort
    {
        Top = 0,
        Middle = 1,
        Bottom = 2,
        Justify = 3
    }
}
