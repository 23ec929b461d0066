namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Side of the plot area on which a legend, title or label is placed.
    /// </summary>
    public enum Position
    {
        None,
        Auto,
        Left,
        Right,
        Top,
        Bottom
    }
}
