using GrapeCity.ActiveReports.PageReportModel.DV;
using LinePosition = GrapeCity.DataVisualization.Options.LinePosition;
using OverlappingLabels = GrapeCity.DataVisualization.Options.OverlappingLabels;
using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The text configuration.
    /// </summary>
    public interface ITextConfig
    {
        /// <summary>
        /// The connecting line.
        /// </summary>
        IStyle ConnectingLine { get; }

        /// <summary>
        /// The line position.
        /// </summary>
        LinePosition LinePosition { get; }

        /// <summary>
        /// The offset.
        /// </summary>
        double Offset { get; }

        /// <summary>
        /// The overlapping labels.
        /// </summary>
        OverlappingLabels OverlappingLabels { get; }

        /// <summary>
        /// The text position.
        /// </summary>
        TextPosition TextPosition { get; }

        /// <summary>
        /// The template.
        /// </summary>
        string Template { get; }

        /// <summary>
        /// The text style.
        /// </summary>
        IStyle Style { get; }
    }
}
