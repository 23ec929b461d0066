namespace GrapeCity.SpreadBuilder.Imaging
{
    /// <summary>
    /// Arrowhead width; the values are the drawing line-end width codes (0 to 2).
    /// </summary>
    public enum LineArrowHeadWidths
    {
        Narrow = 0,
        Medium = 1,
        Wide = 2
    }
}
