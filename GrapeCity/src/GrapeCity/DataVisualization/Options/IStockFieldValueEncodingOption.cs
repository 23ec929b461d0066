using GrapeCity.DataVisualization.Chart;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _StockFieldValueEncodingOption implements it.
    /// </summary>
    public interface IStockFieldValueEncodingOption : IValueEncodingOption
    {
        String type { get; }
        IStockFieldOption field { get; set; }
        Aggregate? aggregate { get; set; }
        bool excludeNulls { get; set; }
    }
}
