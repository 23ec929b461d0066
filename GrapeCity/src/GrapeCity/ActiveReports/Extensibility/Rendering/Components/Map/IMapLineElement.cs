using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Label position relative to a line element. Above is the zero value and the default.
    /// </summary>
    public enum MapLineLabelPlacement
    {
        Above,
        Center,
        Below
    }

    /// <summary>
    /// Represents a Map Line Element.
    /// </summary>
    public interface IMapLineElement : IMapSpatialElement
    {
        /// <summary>
        /// Gets label.
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Gets label placement.
        /// </summary>
        MapLineLabelPlacement LabelPlacement { get; }

        /// <summary>
        /// Gets line style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// Gets line width.
        /// </summary>
        Length Width { get; }

        /// <summary>
        /// Gets tooltip.
        /// </summary>
        string Tooltip { get; }
    }
}
