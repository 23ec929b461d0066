namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// What text does when it is wider than its box.
    /// </summary>
    public enum TextOverflow
    {
        Overflow,
        Clip,
        Ellipsis,
        Wrap,
        None
    }
}
