using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TrendlineTextOption implements it.
    /// </summary>
    public interface ITrendlineTextOption : IOption
    {
        LinePlacement placement { get; set; }
        ITextStyleOption textStyle { get; set; }
        AnnotationPosition position { get; set; }
        Boolean equation { get; set; }
        Boolean rSquaredValue { get; set; }
        JsonElement? json { get; }
    }
}
