using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _StockFieldOption implements it.
    /// </summary>
    public interface IStockFieldOption : IOption
    {
        string high { get; set; }
        string low { get; set; }
        string open { get; set; }
        string close { get; set; }
        string x { get; set; }
    }
}
