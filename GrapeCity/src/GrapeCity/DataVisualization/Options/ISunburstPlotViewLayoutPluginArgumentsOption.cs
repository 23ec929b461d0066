using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _SunburstPlotViewLayoutPluginArgumentsOption implements it.
    /// </summary>
    public interface ISunburstPlotViewLayoutPluginArgumentsOption : IOption
    {
        double radius { get; set; }
    }
}
