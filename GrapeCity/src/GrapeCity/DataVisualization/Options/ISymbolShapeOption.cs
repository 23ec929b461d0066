using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _SymbolShapeOption implements it.
    /// </summary>
    public interface ISymbolShapeOption : IOption
    {
        string name { get; set; }
        string content { get; set; }
    }
}
