using Orientation = GrapeCity.DataVisualization.Chart.Orientation;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The chart-wide legend options of a DV chart, evaluated. Written from its implementers
    /// (Rendering.Components.DV.GlobalLegendOption, the designer's GlobalLegend).
    /// </summary>
    public interface IGlobalLegendOption
    {
        bool Hidden { get; }
        Orientation Orientation { get; }
        GrapeCity.ActiveReports.PageReportModel.Position Position { get; }
        IStyle Style { get; }
        IStyle TextStyle { get; }
        IStyle TitleStyle { get; }
        bool Wrapping { get; }
    }
}
