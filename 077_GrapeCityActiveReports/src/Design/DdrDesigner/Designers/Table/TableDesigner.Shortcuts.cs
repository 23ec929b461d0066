/*
 * Implements the table designer's editing commands: inserting and deleting rows, adding and
 * removing groups, toggling header and footer rows, merging and splitting cells, and opening smart
 * panel pages. Most handlers read the current grid selection through IGridDesigner.GetSelection,
 * which yields indexes into designer.tableRows, and edit the PageReportModel inside
 * StartTransaction/EndTransaction. They then call InitializeColumnsAndRows to rebuild
 * designer.tableRows from the model, Reset the grid UI, restore a selection and adjust the grid
 * height. Indexes taken before that rebuild refer to the old row layout, so each handler finishes
 * its model changes before rebuilding. The smart panel handlers set designer.SmartPanelTarget,
 * show the designer action UI, and set the target back to HomePage afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	partial class TableDesigner
	{
		internal sealed partial class TableActionList : Win.Internal.FontCommandDesigner
		{
			/// <summary>
			/// Builds one combined selection from the row, column and cell parts of a saved
			/// CellSelection. Row indexes are mapped to model rows through designer.tableRows, and
			/// column indexes through table.TableColumns. If every part is empty, the current
			/// selection is left as it is.
			/// </summary>
			private void RestoreSelection(Win.Internal.CellSelection b)
			{
				if (designer.SelectionService == null) return;
				List<object> components = new List<object>();
				if (b.HasSelectedRows)
				{
					components.AddRange(b.Rows.Select(r => (object)designer.tableRows[r].Row));
				}

				if (b.HasSelectedColumns)
				{
					components.AddRange(b.Columns.Select(c => (object)table.TableColumns[c]));
				}

				if (b.HasSelectedCells)
				{
					components.AddRange(b.Cells.Select(c1 => (object)c1.Designer.Component));
				}

				if (components.Count > 0)
					designer.SelectionService.SetSelectedComponents(components, SelectionTypes.Replace);
			}

			/// <summary>
			/// Maps the grid's selected row indexes to model rows. Returns an empty read-only list
			/// when nothing is selected, or when the selection holds more indexes than the designer
			/// has rows.
			/// </summary>
			private ReadOnlyCollection<PageReportModel.TableRow> GetSelectedRows()
			{
				var rows = ((Win.Internal.IGridDesigner)designer).GetSelection().Rows;
				if (rows == null || rows.Length == 0 || rows.Length > designer.tableRows.Length)
					return Enumerable.Empty<PageReportModel.TableRow>().ToList().AsReadOnly();

				var r = rows.Select(a => designer.tableRows[a].Row).ToList().AsReadOnly();
				return r;
			}

			/// <summary>
			/// Column counterpart of GetSelectedRows; the count check is against
			/// ReportItem.TableColumns instead of designer.tableRows.
			/// </summary>
			private ReadOnlyCollection<PageReportModel.TableColumn> GetSelectedColumns()
			{
				var cols = ((Win.Internal.IGridDesigner)designer).GetSelection().Columns;
				if (cols == null || cols.Length == 0 || cols.Length > designer.ReportItem.TableColumns.Count)
					return Enumerable.Empty<PageReportModel.TableColumn>().ToList().AsReadOnly();

				var c = cols.Select(a => designer.ReportItem.TableColumns[a]).ToList().AsReadOnly();
				return c;
			}
			
			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 278)]
			private CommandStatus OnInsertRowAbove(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;
				// InsertRow(false) is the "above" variant, and OnInsertRowBelow passes true; a
				// false result from InsertRow becomes an execution error.
				if (!InsertRow(false))
				{
					// insert row failed 
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				return CommandStatus.NoError;
			}

			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 279)]
			private CommandStatus OnInsertRowBelow(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				if (!InsertRow(true))
				{
					// insert row failed 
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				return CommandStatus.NoError;
			}

			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 280, "UpdateDeleteRowsStatus")]
			private CommandStatus OnDeleteRows(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				if (designer == null || designer.ReportItem == null)
				{
					// should not happen. no report item selected.
					return CommandStatus.NoError;
				}

				// Explicit row indexes from the command argument win; the grid selection is used
				// only when none are passed.
				var selectedRows = arg1 as int[];

				if (selectedRows == null || selectedRows.Length == 0)
				{
					selectedRows = ((Win.Internal.IGridDesigner)designer).GetSelection().Rows;
				}

				// not enough items - should not happen
				if (selectedRows == null || selectedRows.Length == 0 || selectedRows.Length >= designer.tableRows.Length)
				{
					return CommandStatus.NoError;
				}

				designer.StartTransaction();
				try
				{
					// Captured before any change because InitializeColumnsAndRows and the height
					// adjustment below both need the state from before the delete.
					bool wasParentGrid = designer.IsParentGrid;
					PageReportModel.Length heightDelta = designer.DesignerCultureService.ZeroLength;
					int firstIndex = -1;
					// Walks the selection from last to first, so firstIndex ends up as the last
					// entry of selectedRows. For example, with {2,3,5} it becomes 5, is
					// decremented to 4 after the loop and is then clamped to the rebuilt row
					// count.
					for (int selectedRowsIndex = selectedRows.Length - 1; selectedRowsIndex >= 0; selectedRowsIndex--)
					{
						if (firstIndex < 0)
							firstIndex = selectedRows[selectedRowsIndex];

						PageReportModel.TableRow currentRow = designer.tableRows[selectedRows[selectedRowsIndex]].Row;
						PageReportModel.TableRowCollection parentRowCollection = GetParentRowCollection(currentRow);

						if (parentRowCollection == null)
						{
							continue;
						}

						// rowIndex is the row's position within its own section's collection, not
						// its designer index, so it matches the matrix built from that collection.
						int rowIndex = parentRowCollection.IndexOf(currentRow);
						PageReportModel.TableCell[,] cellMatrix = TableDesigner.GetMatrix(parentRowCollection, table.TableColumns.Count);
						for (int j = 0; j < table.TableColumns.Count; j++)
						{
							PageReportModel.TableCell cell = cellMatrix[rowIndex, j];


							int mergedRow = rowIndex;

							// A null slot means a spanning cell from an earlier row covers it.
							// Walking upward finds the cell that owns the slot, and mergedRow
							// records which row that is.
							if (cell == null)
							{
								// The cell is in one of previous rows (merged cell) - brings what we can get 
								while (mergedRow != 0 && cellMatrix[mergedRow, j] == null)
									mergedRow--;
								cell = cellMatrix[mergedRow, j];
							}

							// Deleting one row of a vertically merged cell shrinks its RowSpan by
							// one. If the cell begins in the deleted row, it must move down into
							// the next row so it is not removed together with it.
							if (cell.RowSpan > 1) // decrease row span and move tableDesigner cell to next row
							{
								--cell.RowSpan;

								if (rowIndex == mergedRow) // there is a next row and we should add current item to it
								{
									PageReportModel.TableRow nextRow = parentRowCollection[mergedRow + 1];
									// first avaible cell for current row
									int fa = j;
									// Finds the first column at or after j where the next row has
									// its own cell, so the moved cell can be inserted ahead of it.
									// For example, a cell at row 1, columns 0-1 with RowSpan 2: in
									// row 2 the slots 0 and 1 are null, so it is inserted before
									// row 2's cell in column 2, or appended if no such cell
									// exists.
									while (fa != table.TableColumns.Count && cellMatrix[mergedRow + 1, fa] == null)
										fa++;

									if (fa == table.TableColumns.Count) // end or row is full
									{
										nextRow.TableCells.Add(cell);
									}
									else // can insert new cell here
									{
										PageReportModel.TableCell prevCell = cellMatrix[mergedRow + 1, fa];
										int insertIndex = nextRow.TableCells.IndexOf(prevCell);

										nextRow.TableCells.Insert(insertIndex, cell);
									}
								}
							}
							// Skips the columns this cell covers, so a cell spanning several
							// columns is handled only once per row.
							j += cell.ColSpan - 1;
						}

						// The heights of the removed rows add up, so the grid can shrink by the
						// total once at the end.
						heightDelta += currentRow.Height;
						parentRowCollection.Remove(currentRow);
						designer.DestroyRowCells(currentRow);
					}
					// After this rebuild, designer.tableRows holds the post-delete layout;
					// firstIndex is clamped to it before being used.
					designer.InitializeColumnsAndRows(false, wasParentGrid);
					if (--firstIndex < 0) firstIndex = 0;
					if (firstIndex >= designer.tableRows.Length) firstIndex = designer.tableRows.Length - 1;
					designer.gridUI.Reset(true);
					if (designer.SelectionService != null)
						designer.SelectionService.SetSelectedComponents(new object[] { ((Win.Internal.IGridDesigner)designer).GetComponentForRow(firstIndex) }, SelectionTypes.Replace);

					// Height is adjusted only when the table was not a parent grid before the
					// delete; the negative delta shrinks the grid by the removed rows.
					if (!wasParentGrid)
					{
						designer.gridUI.AdjustHeight(designer.DesignerCultureService.ZeroLength - heightDelta);
					}
				}
				finally
				{
					designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}
			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 290)]
			private CommandStatus OnInsertGroup(ICollection arg1, out ICollection arg2)
			{
				// A null argument means the call came from the smart panels. Any argument that is
				// not a non-empty int[] also takes the insertRow path, which picks the group
				// position from the grid selection. A non-empty int[] gives the group index
				// directly.
				var insertRow = (arg1 == null || arg1 as int[] == null || (arg1 as int[]).Length == 0);
				var bIsHostedInSmartPanels = (arg1 == null);
				arg2 = null;

				if (designer == null || designer.ReportItem == null || designer.tableRows == null)
				{
					// should not happen
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				int groupIndex;
				int originatingRow = -1;
				if (insertRow)
				{

					var b = ((Win.Internal.IGridDesigner)designer).GetSelection();
					if (b.Rows == null || b.Rows.Length == 0 || designer.tableRows.Length < b.Rows[0])
					{
						// no selection - should not happen 
						return CommandStatus.CreateExecutionError("Unknown error");
					}

					originatingRow = b.Rows[0];
					TableRow row = designer.tableRows[originatingRow];
				   
					// Group index rule. A details row appends the new group after the last,
					// innermost group. A table header or footer row (GroupNumber 0) inserts it
					// first. A group row inserts it at index GroupNumber, directly inside that
					// group: a row of group 2, at index 1, gives index 2.
					if (row.TableSection == TableSection.Details)
					{
						groupIndex = table.TableGroups.Count;
					}
					else
					{
						if ((row.GroupNumber == 0 && (row.TableSection == TableSection.Header || row.TableSection == TableSection.Footer)))
						{
							groupIndex = 0;
						}
						else
						{
							groupIndex = (designer.tableRows[originatingRow].GroupNumber);
						}
					}

					if (groupIndex < 0)
						groupIndex = 0;


				}
				else
				{
					groupIndex = ((int[])arg1)[0];
				}

				if (groupIndex < 0)
					groupIndex = 0;
				
				// Component updates are batched only on the insertRow path; calls with an explicit
				// index skip StartComponentUpdate and EndComponentUpdate.
				if (insertRow)
				{
					designer.StartComponentUpdate();
				}
				try
				{
					// The new group always gets a default name, design-time defaults and one
					// default header row plus one default footer row; their combined height is
					// used to grow the grid.
					var newGroup = new PageReportModel.TableGroup();
					newGroup.Grouping.Name = designer.GetDefaultTableGroupName();
					Win.Internal.DefaultServiceProvider.SetDesignTimeDefaults(newGroup);
					var row = designer.InitializeDefaultRow();
					var height = row.Height;
					newGroup.Header = new PageReportModel.Header();
					newGroup.Header.TableRows.Add(row);

					row = designer.InitializeDefaultRow();
					height += row.Height;
					newGroup.Footer = new PageReportModel.Footer();
					newGroup.Footer.TableRows.Add(row);

					// An index at or past the end appends the group, and the index Add returns is
					// kept for SelectedGroupIndex below.
					if (groupIndex >= designer.ReportItem.TableGroups.Count)
					{
						groupIndex = designer.ReportItem.TableGroups.Add(newGroup);
					}
					else
					{
						designer.ReportItem.TableGroups.Insert(groupIndex, newGroup);
					}
					designer.InitializeColumnsAndRows(false, false);

					designer.gridUI.Reset(true);
					// Reselects the row the command started from; on the explicit-index path
					// originatingRow stays -1, so row 0 is used instead.
					designer.SelectionService.SetSelectedComponents(new object[] { ((Win.Internal.IGridDesigner)designer).GetComponentForRow(originatingRow >= 0 ? originatingRow : 0) }, SelectionTypes.Replace);
					designer.gridUI.AdjustHeight(height);
					
					// Opens the group page on the new group, and sets the panel target back to
					// HomePage after ShowUI returns.
					if (bIsHostedInSmartPanels)
					{
						designer.SmartPanelTarget = SmartPanelPage.TableGroups;
						designer.SelectedGroupIndex = groupIndex;

						if (designer.ReportItem.Details == null)
						{
							designer.ReportItem.Details = new PageReportModel.Details();
						}
						DesignerActionUIService dauiService = null;
						if (Component != null && Component.Site != null)
						{
							dauiService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						}
						dauiService.ShowUI(Component);
						designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}
				finally
				{
					if (insertRow)
					{
						designer.EndComponentUpdate();
					}
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Converts designer row indexes to distinct zero-based group indexes (GroupNumber -
			/// 1). Out-of-range indexes and GroupNumber 0 rows (table header, footer and details)
			/// are skipped. For example, rows with group numbers {1, 1, 2, 0} give {0, 1}.
			/// </summary>
			internal static int[] GetDeleteGroupIndexes(TableRow[] rows, int[] selectedRows)
			{
				var groups = new List<int>();
				foreach (var row in selectedRows)
				{
					if (row >= 0 && row < rows.Length && rows[row].GroupNumber != 0)
						groups.Add(rows[row].GroupNumber - 1);
				}
				return groups.Distinct().ToArray();
			}
			
			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 292, "UpdateDeleteGroupsStatus")]
			private CommandStatus OnDeleteGroups(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				if (designer == null || designer.ReportItem == null)
				{
					// should not happen
					return CommandStatus.NoError;
				}

				// One details can not be removed 
				if (!designer.ReportItem.HasDefaultCollection() && (designer.ReportItem.TableGroups.Count <= 1))
				{
					return CommandStatus.CreateExecutionError("Invalid call to DeleteGroups");
				}

				var b = ((Win.Internal.IGridDesigner)designer).GetSelection();
				if (b.Rows == null || b.Rows.Length == 0)
				{
					return CommandStatus.CreateExecutionError("Invalid selection");
				}

				// Explicit group indexes in the argument win; otherwise they are derived from the
				// selected rows.
				var deleteGroupIndexes = arg1 != null && arg1.Count > 0
					? arg1.Cast<int>().ToArray()
					: GetDeleteGroupIndexes(designer.tableRows, b.Rows);

				designer.StartTransaction();
				designer.DeleteGroups(deleteGroupIndexes);
				designer.EndTransaction();

				return CommandStatus.NoError;
			}

			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61457)]
			private CommandStatus OnToggleTableGroupHeaderInclude(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				if (designer == null || designer.ReportItem == null)
				{
					// should not happen
					return CommandStatus.NoError;
				}

				// Expects exactly one group index; any other argument, or an index past the last
				// group, does nothing.
				if (arg1 == null || arg1.Count != 1)
				{
					return CommandStatus.NoError;
				}

				var idx = (arg1 as int[])[0];
				if (designer.ReportItem.TableGroups.Count - 1 < idx)
				{
					return CommandStatus.NoError;
				}

				PageReportModel.TableGroup gr = designer.ReportItem.TableGroups[idx];
				if (gr == null)
				{
					return CommandStatus.NoError;
				}
				designer.StartTransaction();
				try
				{
					var heightDelta = designer.DesignerCultureService.ZeroLength;
					// Toggle: if the header has rows, they are all removed and the delta is the
					// negative sum of their heights; if it has none, one default row is added and
					// the delta is its height.
					if (gr.Header.TableRows.Count > 0)
					{
						foreach (var tr in gr.Header.TableRows)
						{
							heightDelta -= tr.Height;
							designer.DestroyRowCells(tr);
						}
						// Clears after the loop because removing rows from the collection inside
						// the foreach would break the enumeration.
						gr.Header.TableRows.Clear();
					}
					else
					{
						var tr = designer.InitializeDefaultRow();
						heightDelta = tr.Height;
						gr.Header.TableRows.Add(tr);
					}
					designer.InitializeColumnsAndRows(false, false);

					designer.gridUI.Reset(true);
					designer.gridUI.AdjustHeight(heightDelta);
				}
				finally
				{
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}
			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61458)]
			private CommandStatus OnToggleTableGroupFooterInclude(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				if (designer == null || designer.ReportItem == null)
				{
					// should not happen
					return CommandStatus.NoError;
				}

				if (arg1 == null || arg1.Count != 1)
				{
					return CommandStatus.NoError;
				}

				var idx = (arg1 as int[])[0];
				if (designer.ReportItem.TableGroups.Count - 1 < idx)
				{
					return CommandStatus.NoError;
				}

				PageReportModel.TableGroup gr = designer.ReportItem.TableGroups[idx];
				if (gr == null)
				{
					return CommandStatus.NoError;
				}
				designer.StartTransaction();
				try
				{
					var heightDelta = designer.DesignerCultureService.ZeroLength;
					// Same toggle as the header handler, applied to the group footer's rows.
					if (gr.Footer.TableRows.Count > 0)
					{
						foreach (var tr in gr.Footer.TableRows)
						{
							heightDelta -= tr.Height;
							designer.DestroyRowCells(tr);
						}
						gr.Footer.TableRows.Clear();
					}
					else
					{
						var tr = designer.InitializeDefaultRow();
						heightDelta = tr.Height;
						gr.Footer.TableRows.Add(tr);
					}
					designer.InitializeColumnsAndRows(false, false);

					designer.gridUI.Reset(true);
					designer.gridUI.AdjustHeight(heightDelta);
				}
				finally
				{
					designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}
			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 291, "UpdateEditGroupStatus")]
			private CommandStatus OnEditGroup(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				if (designer == null || designer.ReportItem == null)
				{
					// should not happen
					return CommandStatus.NoError;
				}

				var b = ((Win.Internal.IGridDesigner)designer).GetSelection();
				if (b.Rows == null || b.Rows.Length == 0)
				{
					return CommandStatus.CreateExecutionError("Invalid selection");
				}

				// Only the first selected row decides which page opens: GroupNumber 0 opens the
				// detail group page, and any other value opens the groups page at index
				// GroupNumber - 1.
				int idx = b.Rows[0];
				int groupIndex = designer.tableRows[idx].GroupNumber;
				if (groupIndex == 0)
				{
					designer.SmartPanelTarget = SmartPanelPage.DetailGroup;
				}
				else
				{
					designer.SmartPanelTarget = SmartPanelPage.TableGroups;
					designer.SelectedGroupIndex = groupIndex-1;
				}
				// Details is created before the panel is shown, the same as in the other smart
				// panel handlers.
				if (designer.ReportItem.Details == null)
				{
					designer.ReportItem.Details = new PageReportModel.Details();
				}
				DesignerActionUIService dauiService = null;
				if (this.Component != null && this.Component.Site != null)
				{
					dauiService = this.Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				}
				dauiService.ShowUI(Component);
				// Setting the target back means the next plain invocation of the panel opens the
				// home page.
				designer.SmartPanelTarget = SmartPanelPage.HomePage;
				
				return CommandStatus.NoError;
			}

			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 281, "UpdateTableHeaderStatus")]
			private CommandStatus OnTableHeader(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				// Table header, footer and details all go through ResetCollectionRows; when each
				// command is enabled is decided by the status method named in its attribute.
				ResetCollectionRows(designer.ReportItem.Header.TableRows);

				return CommandStatus.NoError;
			}

			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 289, "UpdateTableFooterStatus")]
			private CommandStatus OnTableFooter(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				ResetCollectionRows(designer.ReportItem.Footer.TableRows);

				return CommandStatus.NoError;
			}

			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 288, "UpdateTableDetailsStatus")]
			private CommandStatus OnTableDetails(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;
				// Details is created so ResetCollectionRows has a collection to work on, and
				// removed again if it is left with no rows.
				if (designer.ReportItem.Details == null)
				{
					designer.ReportItem.Details = new PageReportModel.Details();
				}
				ResetCollectionRows(designer.ReportItem.Details.TableRows);

				if (designer.ReportItem.Details != null && designer.ReportItem.Details.TableRows.Count == 0)
				{
					designer.ReportItem.Details = null;
				}				
				return CommandStatus.NoError;
			}
			
			/// <summary>
			/// Returns the model rows for designer indexes minRow through maxRow, both included.
			/// </summary>
			private List<PageReportModel.TableRow> GetRows(int minRow, int maxRow)
			{
				var rows = new List<PageReportModel.TableRow>();
				for (int rowIndex = minRow; rowIndex <= maxRow; rowIndex++)
				{
					PageReportModel.TableRow row = designer.tableRows[rowIndex].Row;
					rows.Add(row);
				}
				return rows;
			}

			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 296, "UpdateMergeCellsStatus")]
			private CommandStatus OnMergeCells(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				var b = ((Win.Internal.IGridDesigner)designer).GetSelection();
				// Groups the selected cells by the section and group number of their first row.
				// Each group is merged on its own, so a merge never joins rows from different
				// sections or groups.
				var groupped = b.Cells.GroupBy(o =>
				{
					var row = designer.tableRows[o.FirstRow];
					return new { Section = row.TableSection, Group = row.GroupNumber };
				});

				var newReportItems = new List<PageReportModel.ReportItem>();
				designer.StartTransaction();
				try
				{
					foreach (var g in groupped)
					{
						var range = new CellRange(g.ToList());

						// The matrix is built from designer rows 0 through EndRow, so its row
						// indexes match designer row indexes.
						var cellMatrix = TableDesigner.GetMatrix(GetRows(0, range.EndRow), table.TableColumns.Count);
						// The top-left cell of the range is kept. Every other cell in the range is
						// removed, and its first report item is destroyed through the designer
						// host.
						PageReportModel.TableCell targetCell = cellMatrix[range.StartRow, range.StartColumn];
						for (int rowIndex = range.StartRow; rowIndex <= range.EndRow; rowIndex++)
						{
							PageReportModel.TableRow currentRow = designer.tableRows[rowIndex].Row;
							for (int columnIndex = range.EndColumn; columnIndex >= range.StartColumn; columnIndex--)
							{
								PageReportModel.TableCell toCheck = cellMatrix[rowIndex, columnIndex];
								if (toCheck!=null && targetCell!=toCheck)
								{
									if (toCheck.ReportItems != null && toCheck.ReportItems.Count > 0)
										Win.Internal.DesignerUtilities.DestroyRecursively(designer.GetDesignerHost(), toCheck.ReportItems[0]);
									currentRow.TableCells.Remove(toCheck);
								}
							}
						}
						// Spans are set from the range size: rows 2-3 and columns 1-3 give RowSpan
						// 2 and ColSpan 3.
						targetCell.RowSpan = (range.EndRow - range.StartRow + 1);
						targetCell.ColSpan = (range.EndColumn - range.StartColumn + 1);
						// The kept cell's first report item is collected so it can be selected
						// once the grid is rebuilt.
						newReportItems.Add(targetCell.ReportItems[0]);
					}
					designer.InitializeColumnsAndRows(false, false);
					designer.gridUI.Reset(true);
					
					if (newReportItems.Count > 0)
						designer.SelectionService.SetSelectedComponents(newReportItems, SelectionTypes.Replace);
					else
						designer.SelectionService.SetSelectedComponents(null);

					// Redraws the table's glyph area so the merged layout is painted.
					designer.BehaviorService.Invalidate(designer.ControlGlyph.Bounds);
				}
				finally
				{
					designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}
			[Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 28)]
			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61463)]
			private CommandStatus OnInvokeSmartPanels(ICollection arg1, out ICollection arg2)
			{
				// The command ID being executed decides the page: IDs 397 and 28 open the home
				// page, and 61463 opens the filters page.
				var currentItem = this.PeekExecutionContext() as System.ComponentModel.Design.CommandID;

				arg2 = null;

				if (designer == null || designer.ReportItem == null)
				{
					// should not happen
					return CommandStatus.NoError;
				}
				if (currentItem.ID == 397 || currentItem.ID == 28)
				{
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}
				else if(currentItem.ID == 61463)
				{
					designer.SmartPanelTarget = SmartPanelPage.Filters;
				}
				// Details is created before the panel is shown, the same as in OnEditGroup.
				if (designer.ReportItem.Details == null)
				{
					designer.ReportItem.Details = new PageReportModel.Details();
					
				}

				if (this.Component != null && this.Component.Site != null)
				{
					var dauiService = this.Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					dauiService.ShowUI(Component);
				}
				designer.SmartPanelTarget = SmartPanelPage.HomePage;
				return CommandStatus.NoError;
			}

			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61472)]
			private CommandStatus OnEditAction(ICollection arg1, out ICollection arg2)
			{
				var currentItem = this.PeekExecutionContext() as System.ComponentModel.Design.CommandID;
				arg2 = null;
				// Without a CommandID in the execution context, the command is reported as
				// unsupported.
				if (currentItem==null)
				{
					return CommandStatus.UnsupportedCommand;
				}
				if(currentItem.ID == 61472)
				{
					designer.SmartPanelTarget = SmartPanelPage.ActionPage;
					if (this.Component != null && this.Component.Site != null)
					{
						var dauiService = this.Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (dauiService != null)
						{
							dauiService.ShowUI(Component);
						}
						designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}

				}
				return CommandStatus.NoError;
			}

			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61462)]
			private CommandStatus OnUpdateTable(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;
				// Rebuilds the designer rows from the model and resets the grid with false, unlike
				// the editing commands, which pass true. No transaction is opened here.
				designer.InitializeColumnsAndRows(false, false);
				designer.gridUI.Reset(false);
				return CommandStatus.NoError;
			}
			[Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 297)]
			private CommandStatus OnSplitCells(ICollection arg1, out ICollection arg2)
			{
				arg2 = null;

				if (designer == null || designer.ReportItem == null)
				{
					// should not happen
					return CommandStatus.NoError;
				}

				var b = ((Win.Internal.IGridDesigner)designer).GetSelection();
				if (b.Cells == null || b.Cells.Length == 0)
				{
					return CommandStatus.NoError;
				}

				designer.StartTransaction();
				try
				{
					var newReportItems = new List<PageReportModel.ReportItem>();
					// Only cells spanning more than one row or column are passed to SplitCell,
					// which adds the report items it creates to newReportItems.
					for (int j = 0; j < b.Cells.Length; j++)
					{
						if (b.Cells[j].FirstColumn != b.Cells[j].LastColumn || b.Cells[j].FirstRow != b.Cells[j].LastRow)
						{
							SplitCell(b.Cells[j], newReportItems);
						}
					}

					designer.InitializeColumnsAndRows(false, false);
					// The selection is cleared before the grid Reset and set to the new items only
					// after it.
					designer.SelectionService.SetSelectedComponents(null);
					designer.gridUI.Reset(true);
					if (newReportItems.Count > 0)
						designer.SelectionService.SetSelectedComponents(newReportItems, SelectionTypes.Replace);
					else
						designer.SelectionService.SetSelectedComponents(null);

					designer.BehaviorService.Invalidate(designer.ControlGlyph.Bounds);
				}
				finally
				{
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}
		}
	}
}
