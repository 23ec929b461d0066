using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _ValueOption implements it.
    /// </summary>
    public interface IValueOption : IOption
    {
        double value { get; set; }
        ValueOptionType type { get; set; }
    }
}
