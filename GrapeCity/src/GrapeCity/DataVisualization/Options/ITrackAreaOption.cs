using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TrackAreaOption implements it.
    /// </summary>
    public interface ITrackAreaOption : ITrackerOption
    {
        double opacity { get; set; }
        IColorOption fill { get; set; }
    }
}
