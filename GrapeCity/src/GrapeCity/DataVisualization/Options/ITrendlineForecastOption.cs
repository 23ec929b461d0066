using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TrendlineForecastOption implements it.
    /// </summary>
    public interface ITrendlineForecastOption : IOption
    {
        double forwardPeriod { get; set; }
        double backwardPeriod { get; set; }
    }
}
