using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
    /// <summary>
    /// Property values of Matrix report item.
    /// </summary>
    public interface IMatrix : IDataRegion, IOverflowItem, IReportItem, IRenderComponent, System.IServiceProvider, IDocumentMapItem, ISectionRegion, IPageRegion, IFixedSizeItem
    {
        /// <summary>
        /// Gets RowMemberCollection.
        /// </summary>
        IItemCollection<IMatrixMember> RowMemberCollection { get; }

        /// <summary>
        /// Gets ColumnMemberCollection.
        /// </summary>
        IItemCollection<IMatrixMember> ColumnMemberCollection { get; }

        /// <summary>
        /// Gets CellCollection.
        /// </summary>
        IMatrixCellCollection CellCollection { get; }

        /// <summary>
        /// Gets DataCells.
        /// </summary>
        IMatrixCellCollection DataCells { get; }

        /// <summary>
        /// Gets CellRows.
        /// </summary>
        int CellRows { get; }

        /// <summary>
        /// Gets CellColumns.
        /// </summary>
        int CellColumns { get; }

        /// <summary>
        /// Gets CellWidths.
        /// </summary>
        IList<Length> CellWidths { get; }

        /// <summary>
        /// Gets CellHeights.
        /// </summary>
        IList<Length> CellHeights { get; }

        /// <summary>
        /// Gets RowGroupings.
        /// </summary>
        IList<MatrixGroupingDefinition> RowGroupings { get; }

        /// <summary>
        /// Gets ColumnGroupings.
        /// </summary>
        IList<MatrixGroupingDefinition> ColumnGroupings { get; }

        /// <summary>
        /// Gets the number of rows.
        /// </summary>
        int Rows { get; }

        /// <summary>
        /// Gets the number of columns.
        /// </summary>
        int Columns { get; }

        /// <summary>
        /// Gets CellsBeforeRowHeaders.
        /// </summary>
        int CellsBeforeRowHeaders { get; }

        /// <summary>
        /// Gets GroupsBeforeRowHeaders.
        /// </summary>
        int GroupsBeforeRowHeaders { get; }

        /// <summary>
        /// Gets Corner.
        /// </summary>
        IReportItem Corner { get; }

        /// <summary>
        /// Gets ColumnDirection.
        /// </summary>
        LayoutDirection LayoutDirection { get; }
    }
}
