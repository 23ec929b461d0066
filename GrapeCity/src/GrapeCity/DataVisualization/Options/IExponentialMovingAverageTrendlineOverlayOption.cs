using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _ExponentialMovingAverageTrendlineOverlayOption implements it.
    /// </summary>
    public interface IExponentialMovingAverageTrendlineOverlayOption : ITrendlineOverlayOption
    {
        string type { get; set; }
        int? period { get; set; }
    }
}
