namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Where the text of a trendline sits along the line.
    /// </summary>
    public enum LinePlacement
    {
        Start,
        Center,
        End
    }
}
