namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// A tracker of the chart; its type tells which option class holds the rest
    /// (ITrackLineOption or ITrackAreaOption).
    /// </summary>
    public interface ITrackerOption : IOption
    {
        TrackerType type { get; set; }
    }
}
