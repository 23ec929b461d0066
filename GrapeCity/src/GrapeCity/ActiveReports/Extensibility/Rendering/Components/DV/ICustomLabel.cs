using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// A custom label of a plot: a text drawn at an offset.
    /// </summary>
    public interface ICustomLabel
    {
        /// <summary>
        /// The style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// The text.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// The horizontal offset.
        /// </summary>
        Length OffsetX { get; }

        /// <summary>
        /// The vertical offset.
        /// </summary>
        Length OffsetY { get; }
    }
}
