using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
    /// <summary>
    /// Summary description for ITableCell.
    /// </summary>
    public interface ITableCell : IRenderComponent, IServiceProvider, IReportItemContainer
    {
        /// <summary>
        /// Determines whether cells in adjacent rows can be merged to create one larger cell.
        /// </summary>
        MergePolicy AutoMerge { get; }

        /// <summary>
        /// Gets the column Span.
        /// </summary>
        int ColSpan { get; }

        /// <summary>
        /// Gets the Row Span.
        /// </summary>
        int RowSpan { get; }
    }
}
