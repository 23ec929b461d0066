using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TextDecorationOption implements it.
    /// </summary>
    public interface ITextDecorationOption : IOption
    {
        bool? underline { get; set; }
        bool? overline { get; set; }
        bool? lineThrough { get; set; }
    }
}
