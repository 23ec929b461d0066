using GrapeCity.DataVisualization.Chart;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TextOverlayOption implements it.
    /// </summary>
    public interface ITextOverlayOption : IAnnotationOverlayOption
    {
        string text { get; set; }
        Nullable<Double> width { get; set; }
        Nullable<Double> angle { get; set; }
        ITextStyleOption textStyle { get; set; }
    }
}
