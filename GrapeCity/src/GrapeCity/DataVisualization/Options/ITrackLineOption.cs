using GrapeCity.DataVisualization.Chart;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TrackLineOption implements it.
    /// </summary>
    public interface ITrackLineOption : ITrackerOption
    {
        double opacity { get; set; }
        double strokeWidth { get; set; }
        IColorOption stroke { get; set; }
        string strokeDasharray { get; set; }
    }
}
