using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
    /// <summary>
    /// Represent a row in table.
    /// </summary>
    public interface ITableRow : IToggleReceiver, IDocumentMapItem, IActionableItem
    {
        /// <summary>
        /// Gets the cells.
        /// </summary>
        IEnumerable<ITableCell> Cells { get; }

        /// <summary>
        /// Gets the Height.
        /// </summary>
        Length Height { get; }

        /// <summary>
        /// Gets a value indicating whether the height can shrink.
        /// </summary>
        bool CanShrink { get; }
    }
}
