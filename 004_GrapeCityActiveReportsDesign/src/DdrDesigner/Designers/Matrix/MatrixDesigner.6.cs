/*
 * Removes static row or column groups from a matrix being designed, together with the report
 * items, matrix cells and subtotals attached to them. It can also copy a single cell's report item
 * to the clipboard. DeleteDataCell routes a deletion request by cell kind to the matching group
 * deletion and reduces the resulting CommandStatus to a bool. Both static deletions follow the
 * same order: check the request, destroy the designer components, remove the entries from the
 * report model, rebuild the designer's grid data and UI, select a neighbouring item, then shrink
 * the grid by the removed size. All state is reached through the enclosing designer's ReportItem,
 * cell list, row heights and column widths.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContextMenus;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Shell;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using DdrComponentContainer = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ComponentContainer;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	/// <summary>
	/// Designer for a Matrix
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed partial class MatrixDesigner : GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner, GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.IComponentUpdateProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider
	{
		#region Actions
		/// <summary>
		/// Action list for the matrix designer.
		/// </summary>
        internal sealed partial class MatrixActionList : GrapeCity.ActiveReports.Design.Win.Internal.ComponentActionList2
		{
			#region Implementations

			/// <summary>
			/// Delete static row group.
			/// </summary>
			/// <param name="cellReference">Cell reference</param>
			/// <returns>Command status result.</returns>
			CommandStatus DeleteStaticRowGroup(GridCell cellReference)
			{
				// A matrix with one row grouping must keep at least one static row. Deleting its
				// last one, or deleting when it has no static rows, is reported as an error and
				// nothing changes. Because of this check, a whole grouping is only ever removed
				// when more than one grouping exists.
				if (designer.ReportItem.RowGroupings.Count == 1)
				{
					if (designer.ReportItem.RowGroupings[0].StaticRows == null ||
					    designer.ReportItem.RowGroupings[0].StaticRows.Count == 1)
					{
						return CommandStatus.CreateExecutionError("Invalid delete operaiton");
					}
				}

				// The grid's column picks which row grouping is affected. The row, offset by the
				// column-header rows, picks the static row inside that grouping.
				int index = cellReference.FirstColumn;
				Length gridWidth = designer.DesignerCultureService.ZeroLength;
				Length gridHeight = designer.DesignerCultureService.ZeroLength;

				if (designer.ReportItem.RowGroupings[index].StaticRows == null ||
				    designer.ReportItem.RowGroupings[index].StaticRows.Count == 0)
				{
					return CommandStatus.CreateExecutionError("Failed to delete static group");
				}

				// Column-grouping header rows sit above the static rows. With two column
				// groupings, a click on grid row 3 gives static row 1.
				int staticRowIndex = cellReference.FirstRow -
				                     designer.ReportItem.ColumnGroupings.Count;

				ReportItem reportItemToSelect;

				// If this static group has only single static row left, remove
				if (designer.ReportItem.RowGroupings[index].StaticRows.Count == 1)
				{
					gridWidth -= designer.ReportItem.RowGroupings[index].Width;
					DestroyStaticRow(index, 0);
					designer.ReportItem.RowGroupings.RemoveAt(index);
                    // [12458]
                    if (index >= designer.ReportItem.RowGroupings.Count)
						index = designer.ReportItem.RowGroupings.Count - 1;

                    // The first static row's item is selected if the grouping has one; otherwise
                    // the item in its dynamic rows is selected.
                    reportItemToSelect = (designer.ReportItem.RowGroupings[index].StaticRows != null && designer.ReportItem.RowGroupings[index].StaticRows.Count > 0) ? ((ReportComponentContainer)designer.ReportItem.RowGroupings[index].StaticRows[0]).ReportItems[0]
						: ((ReportComponentContainer)designer.ReportItem.RowGroupings[index].DynamicRows).ReportItems[0];
				}
				else
				{
					// The computed index must fall inside this grouping's static rows, or the
					// command fails before anything is removed.
					if (staticRowIndex < 0 ||
					    staticRowIndex >=
					    designer.ReportItem.RowGroupings[index].StaticRows.Count)
					{
						return CommandStatus.CreateExecutionError(
							"Invalid static row to delete");
					}

					// The grid's height shrinks by the deleted row's height. With a subtotal row
					// present, the amount doubles: a 0.25in row gives -0.5in.
					gridHeight -= designer._rowHeights[cellReference.FirstRow];
					if (designer.GetHasSubtotalRow())
					{
						gridHeight += gridHeight;
					}

					DestroyStaticRow(index, staticRowIndex);
                    // delete matrix cells for this row
                    for (int i = designer.ReportItem.MatrixRows[staticRowIndex].MatrixCells.Count - 1; i >= 0; i--)
					{
						DestroyMatrixCell(
							designer.ReportItem.MatrixRows[staticRowIndex].MatrixCells, i);
					}

					// Matrix rows are indexed in step with the static rows, so the same index
					// removes the matching data row.
					designer.ReportItem.MatrixRows.RemoveAt(staticRowIndex);
					int next = staticRowIndex;
					// The item at the same position is selected after removal. If the deleted row
					// was the last one, the new last row is selected instead.
					if (staticRowIndex >= designer.ReportItem.RowGroupings[index].StaticRows.Count)
                        next = designer.ReportItem.RowGroupings[index].StaticRows.Count - 1;
					reportItemToSelect =
						((ReportComponentContainer)designer.ReportItem.RowGroupings[index].
							StaticRows[next]).ReportItems[0];
				}

				// Grid data is rebuilt from the changed model before the UI is reset. This way the
				// selection and resize below work on the new layout.
				designer.InitializeGridData();
				designer.gridUI.Reset(true);

				if (reportItemToSelect == null)
				{
					designer.SelectionService.SetSelectedComponents(null);
				}
				else
				{
					designer.SelectionService.SetSelectedComponents(
						new object[] { reportItemToSelect }, SelectionTypes.Replace);
				}

				// Only one of the two deltas is non-zero, depending on whether a whole grouping or
				// one static row was deleted.
				designer.gridUI.AdjustSize(gridWidth, gridHeight);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Delete static column group.
			/// </summary>
			/// <param name="cellReference">The cell reference on the matrix.</param>
			/// <returns>Command status result.</returns>
			CommandStatus DeleteStaticColumnGroup(GridCell cellReference)
			{
				// This mirrors the row case: the only column grouping must keep at least one
				// static column.
				if (designer.ReportItem.ColumnGroupings.Count == 1)
				{
					if (designer.ReportItem.ColumnGroupings[0].StaticColumns == null ||
					    designer.ReportItem.ColumnGroupings[0].StaticColumns.Count == 1)
					{
						return CommandStatus.CreateExecutionError("Invalid delete operaiton");
					}
				}

				// For columns, the grid row picks the column grouping. The grid column, minus the
				// number of row-header columns, picks the static column.
				int index = cellReference.FirstRow;
				Length gridWidth = designer.DesignerCultureService.ZeroLength;
				Length gridHeight = designer.DesignerCultureService.ZeroLength;

				if (designer.ReportItem.ColumnGroupings[index].StaticColumns == null ||
				    designer.ReportItem.ColumnGroupings[index].StaticColumns.Count == 0)
				{
					return CommandStatus.CreateExecutionError("Failed to delete static group");
				}

				int staticColumnIndex = cellReference.FirstColumn -
				                        designer.ReportItem.RowGroupings.Count;

				ReportItem reportItemToSelect;

				// If this static group has only single static column left, remove
				if (designer.ReportItem.ColumnGroupings[index].StaticColumns.Count == 1)
				{
					// Removing a whole column grouping frees its header height, so the grid
					// shrinks vertically.
					gridHeight -= designer.ReportItem.ColumnGroupings[index].Height;
					DestroyStaticColumn(index, 0);
					designer.ReportItem.ColumnGroupings.RemoveAt(index);
                    // [12458]
                    if (index >= designer.ReportItem.ColumnGroupings.Count)
						index = designer.ReportItem.ColumnGroupings.Count - 1;

                    reportItemToSelect = (designer.ReportItem.ColumnGroupings[index].StaticColumns != null && designer.ReportItem.ColumnGroupings[index].StaticColumns.Count > 0) ? ((ReportComponentContainer)designer.ReportItem.ColumnGroupings[index].StaticColumns[0]).ReportItems[0]
						: ((ReportComponentContainer)designer.ReportItem.ColumnGroupings[index].DynamicColumns).ReportItems[0];
				}
				else
				{
					if (staticColumnIndex < 0 || staticColumnIndex >=
					    designer.ReportItem.ColumnGroupings[index].
					             StaticColumns.Count)
					{
						return CommandStatus.CreateExecutionError(
							"Invalid static column to delete");
					}

					// The grid's width shrinks by the deleted column's width, doubled when a
					// subtotal column exists.
					gridWidth -= designer._columnWidths[cellReference.FirstColumn];
					if (designer.GetHasSubtotalColumn())
					{
						gridWidth += gridWidth;
					}

					DestroyStaticColumn(index, staticColumnIndex);
                    // After the matrix column is removed, the cell at the same index is removed
                    // from every row. This keeps each row's cell count equal to the column count.
                    designer.ReportItem.MatrixColumns.RemoveAt(staticColumnIndex);
                    // delete matrix cells for this column
                    foreach (var row in designer.ReportItem.MatrixRows)
					{
						DestroyMatrixCell(row.MatrixCells, staticColumnIndex);
					}
					int next = staticColumnIndex;
					if (staticColumnIndex >= designer.ReportItem.ColumnGroupings[index].StaticColumns.Count)
                        next = designer.ReportItem.ColumnGroupings[index].StaticColumns.Count - 1;
					reportItemToSelect =
						((ReportComponentContainer)designer.ReportItem.
							ColumnGroupings[index].StaticColumns[next]).ReportItems[0];
				}

				designer.InitializeGridData();
				designer.gridUI.Reset(true);

				if (reportItemToSelect == null)
				{
					designer.SelectionService.SetSelectedComponents(null);
				}
				else
				{
					designer.SelectionService.SetSelectedComponents(
						new object[] { reportItemToSelect }, SelectionTypes.Replace);
				}

				designer.gridUI.AdjustSize(gridWidth, gridHeight);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Destroy static row.
			/// </summary>
			/// <param name="row">The row index to destroy.</param>
			/// <param name="rowIndex">The cell index.</param>
			void DestroyStaticRow(int row, int rowIndex)
			{
				// Only the first report item in the static row's container is destroyed through
				// the designer host, so its designers and child components go with it. The static
				// row entry is then removed from its grouping whether or not it held an item.
				if (((ReportComponentContainer)designer.ReportItem.RowGroupings[row].StaticRows[rowIndex]).ReportItems != null)
				{
					if (((ReportComponentContainer)designer.ReportItem.RowGroupings[row].StaticRows[rowIndex]).ReportItems.Count > 0)
					{
						Win.Internal.DesignerHelper.DestroyRecursively(designer.GetDesignerHost(), ((ReportComponentContainer)designer.ReportItem.RowGroupings[row].StaticRows[rowIndex]).ReportItems[0], null, true);
					}
				}

				designer.ReportItem.RowGroupings[row].StaticRows.RemoveAt(rowIndex);
			}

			/// <summary>
			/// Destroy static column.
			/// </summary>
			/// <param name="column">The column.</param>
			/// <param name="columnIndex">The column index.</param>
			void DestroyStaticColumn(int column, int columnIndex)
			{
				// This is the column counterpart of DestroyStaticRow: it destroys the container's
				// first item, if there is one, and then removes the entry.
				if (((ReportComponentContainer)designer.ReportItem.ColumnGroupings[column].StaticColumns[columnIndex]).ReportItems != null)
				{
					if (((ReportComponentContainer)designer.ReportItem.ColumnGroupings[column].StaticColumns[columnIndex]).ReportItems.Count > 0)
					{
						Win.Internal.DesignerHelper.DestroyRecursively(designer.GetDesignerHost(), ((ReportComponentContainer)designer.ReportItem.ColumnGroupings[column].StaticColumns[columnIndex]).ReportItems[0], null, true);
					}
				}

				designer.ReportItem.ColumnGroupings[column].StaticColumns.RemoveAt(columnIndex);
			}

			/// <summary>
			/// Destroy the matrix cell.
			/// </summary>
			/// <param name="cellCollection">The cell collection</param>
			/// <param name="cellIndex">The cellIndex.</param>
			void DestroyMatrixCell(MatrixCellCollection cellCollection, int cellIndex)
			{
				// The cell's first report item is destroyed through the designer host before the
				// cell is removed from its collection. The caller must pass a valid index.
				if (((ReportComponentContainer)cellCollection[cellIndex]).ReportItems != null)
				{
					if (((ReportComponentContainer)cellCollection[cellIndex]).ReportItems.Count > 0)
					{
                        Win.Internal.DesignerHelper.DestroyRecursively(designer.GetDesignerHost(), ((ReportComponentContainer)cellCollection[cellIndex]).ReportItems[0], null, true);
					}
				}

				cellCollection.RemoveAt(cellIndex);
			}

			/// <summary>
			/// Destroys the subtotal.
			/// </summary>
			/// <param name="subtotal">The subtotal to destroy.</param>
			void DestroySubtotal(Subtotal subtotal)
			{
				// A null subtotal is ignored, so callers can pass a grouping's subtotal without
				// checking it first.
				if (subtotal == null)
					return; // nothing to delete.

				if (subtotal.ReportItems != null)
				{
					if (subtotal.ReportItems.Count > 0)
					{
						Win.Internal.DesignerHelper.DestroyRecursively(designer.GetDesignerHost(), subtotal.ReportItems[0], null, true);
					}
				}

				// find the grid cell and remove designated item.
				foreach (var cell in designer.cells)
				{
					if (cell.DesignatedItem == subtotal)
					{
						designer.GetDesignerHost().DestroyComponent(cell.DesignatedItem);
						cell.DesignatedItem = null;
						return;
					}
				}
			}

			/// <summary>
			/// Delete the group cell of the given kind.
			/// </summary>
			/// <param name="cellKind">Matrix cell type to delete</param>
			/// <param name="cellReference">The cell to reference to.</param>
			/// <returns>Delete result.</returns>
			bool DeleteDataCell(MatrixCellType cellKind, GridCell cellReference)
			{
				// Only the four group kinds are handled. Any other kind returns false at once,
				// without changing the matrix.
				CommandStatus result;
				switch (cellKind)
				{
					case MatrixCellType.DynamicRowGroup:
						result = DeleteDynamicRowGroup(cellReference);
						break;
					case MatrixCellType.DynamicColumnGroup:
						result = DeleteDynamicColumnGroup(cellReference);
						break;
					case MatrixCellType.StaticRowGroup:
						result = DeleteStaticRowGroup(cellReference);
						break;
					case MatrixCellType.StaticColumnGroup:
						result = DeleteStaticColumnGroup(cellReference);
						break;

					default:
						return false;
				}

				// True means the delegated deletion reported no execution errors. An early
				// validation error also gives false.
				return !result.HasExecutionErrors;
			}

			static bool SerializeCell(GridCell cellInfo)
			{
				// False is returned when the cell has no designer or its component is not a
				// ReportItem. In that case the clipboard is left unchanged.
				if (cellInfo == null || cellInfo.Designer == null)
					return false;

				// serialize this report item
				SerializedReportItemCollection src = new SerializedReportItemCollection();
				ReportItem component = cellInfo.Designer.Component as ReportItem;
				if (component == null)
					return false;

				src.Add(new SerializedReportItem(component));

				if (src.Count == 0)
					return false;

				// The copy argument is false, so the clipboard data is not kept after the
				// application exits.
				Clipboard.SetDataObject(src, false);
				return true;
			}
			#endregion
		}

		#endregion
    }
}
