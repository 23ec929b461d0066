using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _SymbolItemOption implements it.
    /// </summary>
    public interface ISymbolItemOption : IOption
    {
        DataValueType data { get; set; }
        ISymbolShapeOption shape { get; set; }
        SymbolItemType type { get; set; }
    }
}
