using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TextPlotTextSymbolOption implements it.
    /// </summary>
    public interface ITextPlotTextSymbolOption : IOption
    {
        double? height { get; set; }
        double? width { get; set; }
        IOverlayStyleOption style { get; set; }
        string shape { get; set; }
    }
}
