using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a contents of Tablix cell.
    /// </summary>
    public interface ICellContents
    {
        /// <summary>
        /// Gets ColSpan.
        /// </summary>
        int ColSpan { get; }

        /// <summary>
        /// Gets RowSpan.
        /// </summary>
        int RowSpan { get; }

        /// <summary>
        /// Gets ReportItem.
        /// </summary>
        IReportItem ReportItem { get; }
    }
}
