using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _WeightedMovingAverageTrendlineOverlayOption implements it.
    /// </summary>
    public interface IWeightedMovingAverageTrendlineOverlayOption : ITrendlineOverlayOption
    {
        double? period { get; set; }
        string type { get; set; }
    }
}
