using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _UnpivotCategoryOption implements it.
    /// </summary>
    public interface IUnpivotCategoryOption : IOption
    {
        List<string>? from { get; set; }
        string? fieldAs { get; set; }
    }
}
