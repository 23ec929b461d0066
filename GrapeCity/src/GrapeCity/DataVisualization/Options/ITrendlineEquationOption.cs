using GrapeCity.DataVisualization.Chart;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TrendlineEquationOption implements it.
    /// </summary>
    public interface ITrendlineEquationOption : ITrendlineTextOption
    {
        String equationText { get; set; }
        IStyleOption style { get; set; }
        Double? left { get; set; }
        Double? top { get; set; }
    }
}
