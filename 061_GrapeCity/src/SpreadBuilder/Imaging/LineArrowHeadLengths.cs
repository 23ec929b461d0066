namespace GrapeCity.SpreadBuilder.Imaging
{
    /// <summary>
    /// Arrowhead length; the values are the drawing line-end length codes (0 to 2).
    /// </summary>
    public enum LineArrowHeadLengths
    {
        Short = 0,
        Medium = 1,
        Long = 2
    }
}
