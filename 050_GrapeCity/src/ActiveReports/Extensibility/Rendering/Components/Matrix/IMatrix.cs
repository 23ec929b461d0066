/*
 * Read-only matrix data region: its row and column member trees, the full cell grid and the data
 * cells, cell widths and heights, row and column grouping definitions, and overall row and column
 * counts. It also gives counts of cells and groups before the row headers, the corner report item
 * and the layout direction.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
	public interface IMatrix : IDataRegion, IFixedSizeItem
	{
		IItemCollection<IMatrixMember> RowMemberCollection { get; }
		IItemCollection<IMatrixMember> ColumnMemberCollection { get; }
		IMatrixCellCollection CellCollection { get; }
		IMatrixCellCollection DataCells { get; }
		int CellRows { get; }
		int CellColumns { get; }
		IList<PageReportModel.Length> CellWidths { get; }
		IList<PageReportModel.Length> CellHeights { get; }
		IList<MatrixGroupingDefinition> RowGroupings { get; }
		IList<MatrixGroupingDefinition> ColumnGroupings { get; }
		int Rows { get; }
		int Columns { get; }
		int CellsBeforeRowHeaders { get; }
		int GroupsBeforeRowHeaders { get; }
		IReportItem Corner { get; }
		LayoutDirection LayoutDirection { get; }
	}
}
