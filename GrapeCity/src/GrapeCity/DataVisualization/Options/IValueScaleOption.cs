using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _ValueScaleOption implements it.
    /// </summary>
    public interface IValueScaleOption : IOption
    {
        ValueScaleType? type { get; set; }
    }
}
