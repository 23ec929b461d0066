using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _ParallelOption implements it.
    /// </summary>
    public interface IParallelOption : IOption
    {
    }
}
