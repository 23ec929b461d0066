/*
 * Carries out the table's editing commands in the report designer and reports whether each command
 * is currently enabled. Commands that change the table follow the same sequence: open a designer
 * transaction, edit the PageReportModel row, column or cell collections, and call
 * InitializeColumnsAndRows to rebuild designer.tableRows and designer.cells from the model. They
 * then call gridUI.Reset to rebuild the grid and restore the selection, and close the transaction
 * in a finally block. The status methods read the same shared state: the grid selection,
 * designer.tableRows (the section and group number of each grid row) and the model table. Border
 * styling maps each row's cells onto absolute grid columns and gives borders only to the outer
 * edges of a SelectionShape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.Wizards.TableWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataHighlighter;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataAlerts.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Dialogs;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
	{
		internal sealed partial class TableActionList : TextFormatCommandsBase
		{
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61472)]
			private CommandStatus OnEditAction(ICollection paramsIn, out ICollection paramsOut)
			{
				// The command ID is read from the execution context rather than from paramsIn.
				// When the context holds no CommandID, the command is reported as unsupported.
				var command = PeekExecutionContext() as CommandID;
				paramsOut = null;
				if (command == null)
				{
					return CommandStatus.UnsupportedCommand;
				}

				// Any other ID is accepted and returns NoError without doing anything.
				if (command.ID == 61472)
				{
					// The target page is set before ShowUI so the panel opens on the action page.
					// It is switched back to the home page after ShowUI returns.
					designer.SmartPanelTarget = SmartPanelPage.ActionPage;
					if (Component != null && Component.Site != null)
					{
						var designerActionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						designerActionUIService?.ShowUI(Component);
						designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61462)]
			private CommandStatus OnUpdateTable(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;

				// reset table
				designer.InitializeColumnsAndRows(false, false);
				// The model is left unchanged. Only the derived rows and columns and the grid UI
				// are rebuilt from it.
				designer.gridUI.Reset(false);

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 297)]
			private CommandStatus OnSplitCells(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// A missing designer, model or selection is treated as "nothing to split" and
				// still returns NoError.
				if (designer == null || designer.ReportItem == null)
				{
					return CommandStatus.NoError;
				}

				var selection = ((IGridAdapter)designer).GetSelection();
				if (selection.Cells == null || selection.Cells.Length == 0)
				{
					return CommandStatus.NoError;
				}

				designer.StartTransaction();
				try
				{
					var newSelection = new List<PageReportModel.ReportItem>();

					for (var i = 0; i < selection.Cells.Length; ++i)
					{
						// Only ranges that cover more than one row or column are split. A selected
						// 1x1 cell stays as it is and is not added to newSelection.
						if (selection.Cells[i].FirstColumn != selection.Cells[i].LastColumn ||
							selection.Cells[i].FirstRow != selection.Cells[i].LastRow)
						{
							SplitCell(selection.Cells[i], newSelection);
						}
					}

					// regenerate column info from the cell matrix
					designer.InitializeColumnsAndRows(false, false);
					// The selection is cleared before the grid is rebuilt. Afterwards it is
					// replaced by the report items that SplitCell collected, which are the kept
					// cell plus each clone that has exactly one item.
					designer.SelectionService.SetSelectedComponents(null);
					// reset table UI (grid, designer, layout, etc.)
					designer.gridUI.Reset(true);

					if (newSelection.Count > 0)
					{
						designer.SelectionService.SetSelectedComponents(newSelection,
							SelectionTypes.Replace);
					}
					else
					{
						designer.SelectionService.SetSelectedComponents(null);
					}

					// Repaints the table glyph area so the adorners match the new cell layout.
					designer.BehaviorService.Invalidate(designer.ControlGlyph.Bounds);
				}
				finally
				{
					// Placed in finally so the transaction is closed even if splitting throws.
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Merging is enabled only when three conditions hold: the selection is non-empty,
			/// every section and group partition of the selection holds at least two cells whose
			/// range passes CheckShape, and no unselected cell passes TestSubGridsHaveSelection.
			/// isCorrectSelection is true when such a blocking cell exists, and it then disables
			/// the command.
			/// </summary>
			private CommandState UpdateMergeCellsStatus(int cookie)
			{
				// merge cells is enabled if there is a valid selection and there are no
				// sub grids for non-selected cells
				var isCorrectSelection = false;
				var selection = ((IGridAdapter)designer).GetSelection();
				if (selection.Cells == null || selection.Cells.Length == 0)
				{
					return new CommandState(false, false);
				}

				foreach (var cell in designer.cells)
				{
					if (selection.IsCellSelected(cell) == false && CellRangeHelper.TestSubGridsHaveSelection(cell))
					{
						isCorrectSelection = true;
						break;
					}
				}

				// Cells are grouped by the section and group number of their first row, so cells
				// from different sections never count as one range. For example, one header cell
				// plus one details cell form two groups of one cell each, and the command is
				// disabled.
				var isEnabled = selection.Cells.GroupBy(
						c =>
						{
							var row = designer.tableRows[c.FirstRow];
							return new
							{
								TableSection = row.TableSection,
								GroupNumber = row.GroupNumber
							};
						}).All(
						c =>
							{
								if (c.Count() <= 1)
								{
									return false;
								}

								var cellRange = new CellRange(c.ToList());
								return cellRange.CheckShape();
							})
							&& !isCorrectSelection;
				return new CommandState(isEnabled, false);
			}

			private CommandState UpdateTableHeaderStatus(int cookie)
			{
				// Header and Footer are dereferenced directly. Details is checked for null first.
				return new CommandState(designer.ReportItem.Header.TableRows.Count > 0);
			}

			private CommandState UpdateTableFooterStatus(int cookie)
			{
				return new CommandState(designer.ReportItem.Footer.TableRows.Count > 0);
			}

			private CommandState UpdateTableDetailsStatus(int cookie)
			{
				return new CommandState(designer.ReportItem.Details != null && designer.ReportItem.Details.TableRows.Count > 0);
			}

			private CommandState UpdateEditGroupStatus(int cookie)
			{
				// Edit group is enabled only if every selected row is a details row or carries a
				// non-zero group number. A header or footer row with GroupNumber 0, for example a
				// table-level header, disables it.
				var selection = ((IGridAdapter)designer).GetSelection();
				if (selection.Rows == null ||
					selection.Rows.Length == 0 ||
					designer.tableRows == null)
				{
					return new CommandState(false, false);
				}

				for (var r = 0; r < selection.Rows.Length; ++r)
				{
					var index = selection.Rows[r];
					if (designer.tableRows[index].GroupNumber == 0 && designer.tableRows[index].TableSection != TableSection.Details)
					{
						return new CommandState(false, false);
					}
				}

				return new CommandState(true, false);
			}

			private CommandState UpdateDeleteGroupsStatus(int cookie)
			{
				// Unlike edit group, deletion also rejects details rows with GroupNumber 0. Every
				// selected row must belong to a group.
				var selection = ((IGridAdapter)designer).GetSelection();
				if (selection.Rows == null ||
					selection.Rows.Length == 0 ||
					designer.tableRows == null)
				{
					return new CommandState(false, false);
				}

				// Without the default collection, at least two table groups must exist for
				// deletion to be offered.
				if (!designer.ReportItem.HasDefaultCollection() && designer.ReportItem.TableGroups.Count <= 1)
				{
					return new CommandState(false, false);
				}

				for (var r = 0; r < selection.Rows.Length; ++r)
				{
					var index = selection.Rows[r];
					if (designer.tableRows[index].GroupNumber == 0)
					{
						return new CommandState(false, false);
					}
				}

				return new CommandState(true, false);
			}

			private CommandState UpdateDeleteColumnStatus(int cookie)
			{
				var selection = ((IGridAdapter)designer).GetSelection();
				// At least one column must be selected, but not all of them. With 3 columns,
				// selecting all 3 disables the command, so the table keeps at least one column.
				return new CommandState(
						selection.Columns != null
						&& selection.Columns.Length != 0
						&& selection.Columns.Length < designer.ReportItem.TableColumns.Count,
						false);
			}

			private CommandState UpdateDeleteRowsStatus(int cookie)
			{
				var selection = ((IGridAdapter)designer).GetSelection();
				// The same rule applies to rows. The count is taken from designer.tableRows, which
				// spans all sections.
				return new CommandState(
						selection.Rows != null
						&& selection.Rows.Length != 0
						&& designer.tableRows != null
						&& selection.Rows.Length < designer.tableRows.Length,
						false);
			}

			private CommandState UpdateDeleteStatus(int cookie)
			{
				// deleteEnabled is false when the table component itself is the primary selection.
				var deleteEnabled = !(designer.SelectionService.PrimarySelection == table);

				return new CommandState(true, deleteEnabled, false);
			}

			private CommandState UpdateCopyCutStatus(int cookie)
			{
				var enabled = false;

				var selection = ((IGridAdapter)designer).GetSelection();
				if (selection.Cells != null)
				{
					if (selection.Cells.Length != 0)
					{
						enabled = true;
					}
				}

				return new CommandState(true, enabled, false);
			}

			private CommandState UpdatePasteStatus(int cookie)
			{
				var selection = ((IGridAdapter)designer).GetSelection();
				// Paste needs exactly one selected cell as its target, plus clipboard content that
				// CanPasteClipboard accepts. The deserialized collection is discarded here.
				bool enabled = selection.Cells != null
							   && selection.Cells.Length == 1
							   && DesignerClipboardHelper.CanPasteClipboard(DataObjectService, out SerializedReportItemCollection serialized);

				return new CommandState(true, enabled, false);
			}

			/// <summary>
			/// Inspects row in the collection for the cells having the corresponded border in the selection shape.
			/// Applies those table styles if necessary.
			/// </summary>
			/// <param name="rows">A collection of table rows.</param>
			/// <param name="selectionShape">A shape that indicates the selection borders.</param>
			/// <param name="startRowIndex">A row index of the collection.</param>
			/// <param name="borderStyles">A selected table style.</param>
			/// <param name="borderWidth">A selected table style.</param>
			private static void ApplyBorderStyles(
				PageReportModel.TableRowCollection rows,
				SelectionShape selectionShape,
				int startRowIndex,
				BorderDefaults.BorderStyleElements borderStyles,
				string borderWidth)
			{
				// Null or empty input returns without touching any styles.
				if (rows == null)
				{
					return;
				}

				if (selectionShape == null)
				{
					return;
				}

				if (rows.Count == 0)
				{
					return;
				}

				// The Style descriptor is looked up once and reused for every cell. Each cell's
				// new style is set through this descriptor rather than by a direct assignment.
				var descriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.ReportItem))["Style"];
				for (var r = 0; r < rows.Count; r++)
				{
					var tableRow = rows[r];

					// column accumulates the extra columns taken by earlier ColSpans in the row,
					// so c + column is the grid column of cell c. For cells with ColSpan 2 and 1,
					// the first sits at column 0, column becomes 1, and the second sits at 1 + 1 =
					// 2.
					var column = 0;
					for (var c = 0; c < tableRow.TableCells.Count; c++)
					{
						var tableCell = tableRow.TableCells[c];
						if (selectionShape.ContainsCell(startRowIndex + r, c + column))
						{
							// The shape uses absolute grid rows, hence startRowIndex + r. The
							// first and last rows of this collection are passed so section edges
							// always get borders.
							var borderFlags = CalculateBorderFlags(selectionShape, startRowIndex + r, c + column, tableCell.ColSpan, startRowIndex, startRowIndex + rows.Count - 1);

							ApplyStylesToCell(tableCell, borderFlags, borderStyles, borderWidth, descriptor);
						}

						column += tableCell.ColSpan - 1;
					}
				}
			}

			/// <summary>
			/// A side gets a border when the neighbouring grid position is outside the shape. Left
			/// checks column - 1, and right checks column + colspan, the first column past the
			/// cell's span. Row spans are not considered, so the bottom check looks only at cellRow
			/// + 1.
			/// </summary>
			private static BorderFlags CalculateBorderFlags(
				SelectionShape selectionShape, int cellRow, int cellColumn, int colspan,
				int topSectionRow, int bottomSectionRow)
			{
				var borderFlags = BorderFlags.None;

				// left
				if (!selectionShape.ContainsCell(cellRow, cellColumn - 1))
				{
					borderFlags |= BorderFlags.Left;
				}

				// right
				if (!selectionShape.ContainsCell(cellRow, cellColumn + colspan))
				{
					borderFlags |= BorderFlags.Right;
				}

				// top
				var topNeighbors = 0;

				// bottom
				var bottomNeighbors = 0;

				// check for top and bottom
				for (var i = 0; i < colspan; i++)
				{
					if (selectionShape.ContainsCell(cellRow - 1, cellColumn + i))
					{
						topNeighbors += 1;
					}

					if (selectionShape.ContainsCell(cellRow + 1, cellColumn + i))
					{
						bottomNeighbors += 1;
					}
				}

				// top
				if (topNeighbors != colspan)
				{
					borderFlags |= BorderFlags.Top;
				}

				// bottom
				if (bottomNeighbors != colspan)
				{
					borderFlags |= BorderFlags.Bottom;
				}

				// for the top and bottom row
				if (cellRow == topSectionRow)
				{
					borderFlags |= BorderFlags.Top;
				}

				if (cellRow == bottomSectionRow)
				{
					borderFlags |= BorderFlags.Bottom;
				}

				return borderFlags;
			}

			private static void ApplyStylesToCell(
				PageReportModel.TableCell cell,
				BorderFlags borderFlags,
				BorderDefaults.BorderStyleElements borderStyles,
				string borderWidth,
				PropertyDescriptor descriptor)
			{
				// A cell with no outer side is not rewritten at all.
				if (borderFlags == BorderFlags.None)
				{
					return;
				}

				// Only the first report item of the cell is styled. Its style is cloned, edited,
				// and then set back as one value through the descriptor.
				var style = DesignerUtilities.Clone(cell.ReportItems[0].Style) as PageReportModel.Style;

				// border: top
				if ((borderFlags & BorderFlags.Top) == BorderFlags.Top)
				{
					// Each flagged side gets style, color and width together, each built as an
					// expression from its string.
					style.BorderStyle.Top = ExpressionInfo.FromString(borderStyles.Style);
					style.BorderColor.Top = ExpressionInfo.FromString(borderStyles.Color);
					style.BorderWidth.Top = ExpressionInfo.FromString(borderWidth);
				}

				// border: bottom
				if ((borderFlags & BorderFlags.Bottom) == BorderFlags.Bottom)
				{
					style.BorderStyle.Bottom = ExpressionInfo.FromString(borderStyles.Style);
					style.BorderColor.Bottom = ExpressionInfo.FromString(borderStyles.Color);
					style.BorderWidth.Bottom = ExpressionInfo.FromString(borderWidth);
				}

				// border: left
				if ((borderFlags & BorderFlags.Left) == BorderFlags.Left)
				{
					style.BorderStyle.Left = ExpressionInfo.FromString(borderStyles.Style);
					style.BorderColor.Left = ExpressionInfo.FromString(borderStyles.Color);
					style.BorderWidth.Left = ExpressionInfo.FromString(borderWidth);
				}

				// border: right
				if ((borderFlags & BorderFlags.Right) == BorderFlags.Right)
				{
					style.BorderStyle.Right = ExpressionInfo.FromString(borderStyles.Style);
					style.BorderColor.Right = ExpressionInfo.FromString(borderStyles.Color);
					style.BorderWidth.Right = ExpressionInfo.FromString(borderWidth);
				}

				// Apply the given border style to an items in the cell.
				descriptor.SetValue(cell.ReportItems[0], style);
			}

			/// <summary>
			/// Splits the given cell into distinct cells.
			/// </summary>
			/// <param name="cell">Cell range to split.</param>
			private void SplitCell(ReportCellRange cell, ICollection<PageReportModel.ReportItem> newSelection)
			{
				// table items matrix for easier splitting
				var matrix = TableDesigner.GetMatrix(GetRows(0, cell.LastRow), table.TableColumns.Count);

				// take into account old cell
				var firstRow = designer.tableRows[cell.FirstRow].Row;
				var cellToSplit = matrix[cell.FirstRow, cell.FirstColumn];
				// The original cell is shrunk to 1x1 and stays at the top-left position. Every
				// other position in the range then gets a clone of this shrunk cell, so each clone
				// is also 1x1.
				cellToSplit.ColSpan = 1;
				cellToSplit.RowSpan = 1;
				newSelection.Add(cellToSplit.ReportItems[0]);

				// generate new cells, ignoring the old one
				for (var row = cell.FirstRow; row <= cell.LastRow; row++)
				{
					var r = designer.tableRows[row].Row;
					for (var c = cell.FirstColumn; c <= cell.LastColumn; c++)
					{
						// Positions are compared by model row and column so the top-left position,
						// which keeps the original cell, is skipped.
						if (r != firstRow || c != cell.FirstColumn)
						{
							var newCell = designer.CloneCell(cellToSplit);
							// A clone is selected only if it holds exactly one report item.
							if (newCell.ReportItems.Count == 1)
							{
								newSelection.Add(newCell.ReportItems[0]);
							}

							matrix[row, c] = newCell;
						}
					}
				}

				// regenerate row cell collection from the matrix
				for (var r = cell.FirstRow; r <= cell.LastRow; r++)
				{
					// Each affected row is refilled in column order. Null matrix entries are
					// positions covered by another cell's span, so they stay out of the
					// collection.
					var row = designer.tableRows[r].Row;
					row.TableCells.Clear();

					for (var c = 0; c < table.TableColumns.Count; c++)
					{
						var item = matrix[r, c];
						if (item != null)
						{
							row.TableCells.Add(item);
						}
					}
				}
			}

			/// <summary>
			/// Adds columns to the left or to the right of current selected item.
			/// </summary>
			/// <param name="insertRight">false - to add left, true - to add right.</param>
			/// <param name="count">The number of items to add.</param>
			/// <returns>True in case of success.</returns>
			private bool InsertColumns(bool insertRight, int count)
			{
				if (designer == null || designer.ReportItem == null)
				{
					return false;
				}

				// A non-positive count inserts nothing and returns false before any transaction
				// starts.
				if (count <= 0)
				{
					return false;
				}

				var uiService = (IUIService)designer.GetDesignerHost().GetService(typeof(IUIService));
				designer.StartTransaction();
				try
				{
					var preserveWidth = designer.IsParentGrid;

					// The primary selection must be a table column. Returning here still runs the
					// finally block, so the transaction is closed with its size check.
					var column = designer.SelectionService.PrimarySelection as TableColumn;
					if (column == null)
					{
						return false;
					}

					var index = column.Index;
					if (index < 0)
					{
						index = 0;
					}

					// if we have more than one column to insert, we need to
					// make sure we are not inserting elements into the same place
					PageReportModel.TableColumn reportColumn = null;

					// Inserting right increments index before each insert, so with column 2
					// selected and count 2 the new columns land at 3 and 4. Inserting left reuses
					// index 2 each time, which pushes the first inserted column to 3.
					for (var i = 0; i < count; i++)
					{
						// determine insertion location
						if (insertRight)
						{
							index++;
						}

						var inserted = new PageReportModel.TableColumn();
						if (i == 0)
						{
							// The first inserted column is remembered so it can be reselected
							// after all the inserts and UI resets.
							reportColumn = inserted;
						}

						// initialize column width to the currently selected one
						inserted.Width = column.Width;

						// insert column into table
						designer.InsertColumn(index, inserted);

						// update cell matrix
						designer.InitializeColumnsAndRows(preserveWidth, false);

						// reinitialize UI
						designer.gridUI.Reset(true);

						// only nested table honors fixed size (width)
						if (!preserveWidth)
						{
							// adjust width after the reset
							designer.gridUI.AdjustWidth(column.Width);
						}
					}

					// restore primary selection
					index = designer.FindColumn(reportColumn);
					if (index >= 0)
					{
						designer.SelectionService.SetSelectedComponents(new[] { ((IGridAdapter)designer).GetComponentForColumn(index) }, SelectionTypes.Replace);
					}
				}
				finally
				{
					// The change is applied only if the width still fits MaximalSize. A table
					// nested in a grid must also stay at or above MinimalSize. Otherwise
					// EndTransaction gets false and the rollback message is shown.
					var applySucceeded = designer.IsParentGrid
						? designer.MaximalSize.Width >= designer.ComponentWidth &&
						  designer.MinimalSize.Width <= designer.ComponentWidth
						: designer.MaximalSize.Width >= designer.ComponentWidth;

					designer.EndTransaction(applySucceeded);

					if (!applySucceeded && uiService != null)
					{
						uiService.ShowMessage(CommonResources.TableOperationRollbackMessage, CommonResources.TableOperationCaption, MessageBoxButtons.OK);
					}
				}

				return true;
			}

			/// <summary>
			/// Adds rows above or below the currently selected item.
			/// </summary>
			/// <param name="insertBelow">false - to add above, true - to add below.</param>
			/// <returns>True in case of success.</returns>
			private bool InsertRow(bool insertBelow)
			{
				if (designer == null || designer.ReportItem == null)
				{
					return false;
				}

				// The primary selection must be a table row that is backed by a model row.
				var row = designer.SelectionService.PrimarySelection as TableRow;
				if (row == null || row.Row == null)
				{
					return false;
				}

				var uiService = (IUIService)designer.GetDesignerHost().GetService(typeof(IUIService));
				designer.StartTransaction();
				try
				{
					var preserveHeight = designer.IsParentGrid;

					var rows = GetParentRowCollection(row.Row);
					if (rows == null)
					{
						return false;
					}

					// The index is relative to the row's own section collection, not to the whole
					// table.
					var index = rows.IndexOf(row.Row);
					if (insertBelow)
					{
						index++;
					}

					var columns = table.TableColumns.Count;
					// This applies when inserting between rows where the target row holds fewer
					// cells than there are columns. Each column whose matrix entry is null is
					// covered by a cell spanning down from above. That cell's RowSpan grows so it
					// also covers the new row, and c skips the columns the cell spans.
					if (index != 0 && index != rows.Count && rows[index].TableCells.Count != table.TableColumns.Count)
					{
						var matrix = TableDesigner.GetMatrix(rows, table.TableColumns.Count);
						for (var c = 0; c < table.TableColumns.Count; c++)
						{
							var cell = matrix[index, c];
							var r = index;
							if (cell == null)
							{
								while (matrix[r, c] == null)
								{
									r--;
								}

								cell = matrix[r, c];
								cell.RowSpan++;
							}

							c += cell.ColSpan - 1;
						}

						// The new row gets one cell per column owned by the target row. For
						// example, with 3 columns and a row-0 cell in column 0 with RowSpan 2,
						// inserting at index 1 raises that RowSpan to 3, and the new row gets 2
						// cells.
						columns = rows[index].TableCells.Sum(c => c.ColSpan);
					}

					var inserted = designer.InitializeDefaultRow(columns);

					// initialize row height to the currently selected one
					inserted.Height = row.Height;

					rows.Insert(index, inserted);

					// inner tables don't want to update the host row heights
					designer.InitializeColumnsAndRows(false, preserveHeight);

					// The reset must follow InitializeColumnsAndRows so that FindRow and
					// GetComponentForRow see the new row.
					designer.gridUI.Reset(true);

					// restore primary selection
					index = designer.FindRow(inserted);
					if (index >= 0)
					{
						designer.SelectionService.SetSelectedComponents(new[] { ((IGridAdapter)designer).GetComponentForRow(index) }, SelectionTypes.Replace);
					}

					// Only a table not nested in a grid changes its own height to fit the new row.
					if (!preserveHeight)
					{
						designer.gridUI.AdjustHeight(row.Height);
					}
				}
				finally
				{
					// This is the same fit check as for columns, using heights. On failure the
					// transaction is not applied and the user is told.
					var applySucceeded =
						designer.IsParentGrid
							? designer.MaximalSize.Height >= designer.ComponentHeight
							  && designer.MinimalSize.Height <= designer.ComponentHeight
							: designer.MaximalSize.Height >= designer.ComponentHeight;

					designer.EndTransaction(applySucceeded);

					if (!applySucceeded && uiService != null)
					{
						uiService.ShowMessage(CommonResources.TableOperationRollbackMessage, CommonResources.TableOperationCaption, MessageBoxButtons.OK);
					}
				}

				return true;
			}

			private static PageReportModel.TableRowCollection GetParentRowCollection(PageReportModel.TableRow row)
			{
				// Rows owned by a Details or HeaderFooter element use that element's TableRows.
				// Any other parent yields null, and InsertRow then returns false.
				if (row == null)
				{
					return null;
				}

				if (row.Parent is PageReportModel.Details)
				{
					return (row.Parent as PageReportModel.Details).TableRows;
				}

				if (row.Parent is PageReportModel.HeaderFooter)
				{
					return (row.Parent as PageReportModel.HeaderFooter).TableRows;
				}

				return null;
			}

			/// <summary>
			/// Resets a given collection in table (header, footer or detail).
			/// </summary>
			/// <param name="rows">A collection of table rows to reset</param>
			private void ResetCollectionRows(PageReportModel.TableRowCollection rows)
			{
				// Acts as a toggle inside one transaction: an empty collection gets one default
				// row, and a non-empty one is handed to RemoveRowsFromCollection.
				if (designer == null || designer.ReportItem == null)
				{
					return;
				}

				if (rows == null)
				{
					return;
				}

				designer.StartTransaction();
				try
				{
					if (rows.Count == 0)
					{
						AddRowToCollection(rows, designer.IsParentGrid);
					}
					else
					{
						RemoveRowsFromCollection(rows, designer.IsParentGrid);
					}
				}
				finally
				{
					designer.EndTransaction();
				}
			}

			/// <summary>
			/// Adds a new row to the given collection in table.
			/// </summary>
			/// <param name="rows">A row collection.</param>
			/// <param name="preserveHeight">Preserve height of the host table.</param>
			private void AddRowToCollection(PageReportModel.TableRowCollection rows, bool preserveHeight)
			{
				if (rows == null)
				{
					return;
				}

				// build a single customized row fully loaded with cells
				var row = designer.InitializeDefaultRow();

				// add new row to collection
				rows.Add(row);

				// update table
				designer.InitializeColumnsAndRows(false, preserveHeight);

				// reinitialize UI
				designer.gridUI.Reset(true);

				// restore primary selection
				var index = designer.FindRow(row);
				if (index >= 0)
				{
					designer.SelectionService.SetSelectedComponents(new[] { ((IGridAdapter)designer).GetComponentForRow(index) }, SelectionTypes.Replace);
				}

				// nested table don't host rows, so they can't modify row size
				if (!preserveHeight)
				{
					designer.gridUI.AdjustHeight(row.Height);
				}
			}
		}
	}
}
