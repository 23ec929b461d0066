using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _SortEncodingOption implements it.
    /// </summary>
    public interface ISortEncodingOption : IEncodingOption
    {
        OrderType order { get; set; }
        Aggregate? aggregate { get; set; }
    }
}
