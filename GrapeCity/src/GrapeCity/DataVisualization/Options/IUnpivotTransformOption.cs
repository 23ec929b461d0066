using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using System.Linq;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _UnpivotTransformOption implements it.
    /// </summary>
    public interface IUnpivotTransformOption : ITransformOption
    {
        IUnpivotCategoryOption category { get; set; }
        string valueFieldAs { get; set; }
        string outputAs { get; set; }
        List<string> names { get; set; }
    }
}
