using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;
using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
using AxisPosition = GrapeCity.DataVisualization.Options.AxisPosition;
using TickMark = GrapeCity.DataVisualization.Options.TickMark;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// An axis of a DV chart's plot area, with its expressions evaluated and its styles resolved.
    /// Written from its implementers (the engine's AxisAdapter, the designer's Axis) and the plot area that lists it.
    /// </summary>
    public interface IAxis
    {
        bool AxisLine { get; }
        string Format { get; }
        int LabelAngle { get; }
        IStyle LabelStyle { get; }
        bool Labels { get; }
        IStyle LineStyle { get; }
        double LogBase { get; }
        bool MajorGrid { get; }
        IStyle MajorGridStyle { get; }
        Length MajorTickSize { get; }
        IStyle MajorTickStyle { get; }
        TickMark MajorTicks { get; }
        object MajorUnit { get; }
        object Max { get; }
        object Min { get; }
        bool MinorGrid { get; }
        IStyle MinorGridStyle { get; }
        Length MinorTickSize { get; }
        IStyle MinorTickStyle { get; }
        TickMark MinorTicks { get; }
        object MinorUnit { get; }
        object Origin { get; }
        AxisOverlappingLabels OverlappingLabels { get; }
        IEnumerable<string> Plots { get; }
        AxisPosition Position { get; }
        bool Reversed { get; }
        ValueScaleType Scale { get; }
        IStyle Style { get; }
        IStyle TextStyle { get; }
        string Title { get; }
        IStyle TitleStyle { get; }
        AxisType Type { get; }
        AxisDateMode DateMode { get; }
        double? Width { get; }
        double? MaxWidth { get; }
        double? Height { get; }
        double? MaxHeight { get; }
        ExpressionInfo LabelField { get; }
    }
}
