namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Kind of tracker shown when the pointer moves over the plot.
    /// </summary>
    public enum TrackerType
    {
        Auto,
        Line,
        Area,
        TrackLine,
        TrackLineAxis,
        CrossX,
        CrossY
    }
}
