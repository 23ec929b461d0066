namespace GrapeCity.SpreadBuilder.Imaging
{
    /// <summary>
    /// Arrowhead at one end of a floating line.
    /// </summary>
    public enum LineArrowHeadStyles
    {
        None = 0,
        None_LineArrowHead = 0,
        Open = 1,
        Filled = 2,
        DoubleEndedOpen = 3,
        DoubleEndedFilled = 4,
        SolidTransparent = 5
    }
}
