using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _WaterfallOption implements it.
    /// </summary>
    public interface IWaterfallOption : IOption
    {
    }
}
