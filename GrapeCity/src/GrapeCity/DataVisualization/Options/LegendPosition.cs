namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Where a legend is placed around the plot area.
    /// </summary>
    public enum LegendPosition
    {
        None,
        Left,
        Right,
        Top,
        Bottom,
        Floating
    }
}
