using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _StrokeWidthOption implements it.
    /// </summary>
    public interface IStrokeWidthOption : IOption
    {
        double left { get; set; }
        double top { get; set; }
        double right { get; set; }
        double bottom { get; set; }
    }
}
