using GrapeCity.ActiveReports.PageReportModel.DV;
using HAlign = GrapeCity.DataVisualization.Options.HAlign;
using VAlign = GrapeCity.DataVisualization.Options.VAlign;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The header/footer options.
    /// </summary>
    public interface IHeaderFooterOption
    {
        /// <summary>
        /// Title.
        /// </summary>
        string Title { get; }
        /// <summary>
        /// Height.
        /// </summary>
        double? Height { get; }
        /// <summary>
        /// HAlign.
        /// </summary>
        HAlign HAlign { get; }
        /// <summary>
        /// VAlign.
        /// </summary>
        VAlign VAlign { get; }
        /// <summary>
        /// TextStyle.
        /// </summary>
        IStyle TextStyle { get; }
        /// <summary>
        /// Style.
        /// </summary>
        IStyle Style { get; }
    }
}
