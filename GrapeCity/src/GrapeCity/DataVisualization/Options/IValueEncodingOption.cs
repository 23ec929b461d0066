using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _ValueEncodingOption implements it.
    /// </summary>
    public interface IValueEncodingOption : IOption
    {
        string type { get; }
    }
}
