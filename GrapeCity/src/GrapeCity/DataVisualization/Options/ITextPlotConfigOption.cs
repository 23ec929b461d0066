using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TextPlotConfigOption implements it.
    /// </summary>
    public interface ITextPlotConfigOption : IOption
    {
        string format { get; set; }
        ITextStyleOption categoryStyle { get; set; }
        double symbolSpace { get; set; }
        double seriesSpace { get; set; }
        double categorySpace { get; set; }
        double dimensionSpace { get; set; }
    }
}
