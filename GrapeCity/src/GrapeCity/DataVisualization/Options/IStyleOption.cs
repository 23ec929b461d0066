using GrapeCity.DataVisualization.Chart;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _StyleOption implements it.
    /// </summary>
    public interface IStyleOption : IOption
    {
        IColorOption backgroundColor { get; set; }
        IColorOption stroke { get; set; }
        double? strokeWidth { get; set; }
        string strokeDasharray { get; set; }
        IColorOption fill { get; set; }
    }
}
