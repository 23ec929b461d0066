namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Position of a legend of the spreadsheet chart style.
    /// </summary>
    public enum SjsLegendPosition
    {
        Left,
        Right,
        Top,
        Bottom,
        TopRight
    }
}
