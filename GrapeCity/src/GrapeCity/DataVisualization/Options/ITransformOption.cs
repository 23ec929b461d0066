using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using System.Linq;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TransformOption implements it.
    /// </summary>
    public interface ITransformOption : IOption
    {
        TransformType? type { get; set; }
        List<string> names { get; set; }
    }
}
