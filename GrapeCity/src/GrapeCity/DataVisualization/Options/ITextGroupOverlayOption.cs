using GrapeCity.DataVisualization.Chart;
using System;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TextGroupOverlayOption implements it.
    /// </summary>
    public interface ITextGroupOverlayOption : ITextOverlayOption
    {
        string type { get; set; }
        string groupName { get; set; }
        ITextPlotTextSymbolOption symbol { get; set; }
        Nullable<AnnotationAlign> groupAlign { get; set; }
        AnnotationAlign hAlign { get; set; }
        AnnotationAlign vAlign { get; set; }
    }
}
