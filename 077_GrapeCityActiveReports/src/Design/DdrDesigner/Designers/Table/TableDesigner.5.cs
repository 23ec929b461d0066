/*
 * Works out whether table editing commands are enabled from the current grid selection and the
 * table model, and carries out edits on that model. The edits are: drawing borders around a
 * selected shape, splitting a merged cell, inserting columns and rows, filling or emptying a
 * header, footer or group row collection, and pasting one clipboard report item into a cell.
 * Structural edits run between designer.StartTransaction and EndTransaction. After changing rows
 * or columns they call InitializeColumnsAndRows, then gridUI.Reset, then reselect the new row or
 * column component, and they keep that order. A nested helper turns a multi-cell selection into
 * sorted row and column indexes only when the selection is rectangular.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using box = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	internal sealed partial class TableDesigner
	{
		internal sealed partial class TableActionList
		{
			#region Predicates

			/// <summary>
			/// Merge is enabled only when the selection is non-empty, no unselected cell has
			/// selection inside its sub-grids, and each group of selected cells sharing a table
			/// section and group number has at least two cells that CellRange.CheckShape accepts.
			/// Example: two header cells and one detail cell make two groups, and the one-cell
			/// detail group disables merging.
			/// </summary>
			private CommandState UpdateMergeCellsStatus(int id)
			{
				//check partially selected merged cells
				var isPartiallySelectedMergedCells = false;
				var selection = ((IGridDesigner)designer).GetSelection();
				foreach (var cell in designer.cells)
				{
					// An unselected cell whose sub-grids hold selection is a merged cell that is
					// only partly covered, and one such cell is enough to disable merging.
					if (!selection.IsCellSelected(cell) && GridController.TestSubGridsHaveSelection(cell))
					{
						isPartiallySelectedMergedCells = true;
						break;
					}
				}

				if (selection.Cells == null || selection.Cells.Length == 0)
					return new CommandState(false, false);
				return new CommandState(selection.Cells
					.GroupBy(c =>
					{
						// The key comes from each cell's first row, so cells on both sides of a
						// section or group boundary land in different groups.
						var row = designer.tableRows[c.FirstRow];
						return new { row.TableSection, row.GroupNumber };
					}).All(x =>
					{
						if (x.Count() <= 1)
							return false;
						var range = new CellRange(x.ToList());
						return range.CheckShape();
					}) && !isPartiallySelectedMergedCells, false);
			}

			private CommandState UpdateTableHeaderStatus(int id)
			{
				return new CommandState(designer.ReportItem.Header.TableRows.Count > 0);
			}

			private CommandState UpdateTableFooterStatus(int id)
			{
				return new CommandState(designer.ReportItem.Footer.TableRows.Count > 0);
			}

			private CommandState UpdateTableDetailsStatus(int id)
			{
				return new CommandState(designer.ReportItem.Details != null && designer.ReportItem.Details.TableRows.Count > 0);
			}

			/// <summary>
			/// Enabled only when every selected row is either a detail row or has a nonzero group
			/// number; a single group-0 header or footer row disables it.
			/// </summary>
			private CommandState UpdateEditGroupStatus(int id)
			{
				var sel = ((IGridDesigner)designer).GetSelection();
				if (sel.Rows == null || sel.Rows.Length == 0 || designer.tableRows == null)
					return new CommandState(false, false);
				for (var i = 0; i < sel.Rows.Length; i++)
				{
					var row = sel.Rows[i];
					if (designer.tableRows[row].GroupNumber == 0
						&& designer.tableRows[row].TableSection != TableSection.Details)
						return new CommandState(false, false);
				}
				return new CommandState(true, false);
			}

			/// <summary>
			/// Disabled when the table has no default collection and at most one table group, or
			/// when any selected row has group number 0. Example: one group and no default
			/// collection gives false.
			/// </summary>
			private CommandState UpdateDeleteGroupsStatus(int id)
			{
				var sel = ((IGridDesigner)designer).GetSelection();
				if (sel.Rows == null || sel.Rows.Length == 0 || designer.tableRows == null)
					return new CommandState(false, false);
				if (!designer.ReportItem.HasDefaultCollection() && designer.ReportItem.TableGroups.Count <= 1)
					return new CommandState(false, false);
				for (var i = 0; i < sel.Rows.Length; i++)
				{
					var row = sel.Rows[i];
					if (designer.tableRows[row].GroupNumber == 0)
						return new CommandState(false, false);
				}
				return new CommandState(true, false);
			}

			/// <summary>
			/// True only for 1 to N-1 selected columns, so deleting never takes away every column.
			/// </summary>
			private CommandState UpdateDeleteColumnStatus(int id)
			{
				var sel = ((IGridDesigner)designer).GetSelection();
				return new CommandState((sel.Columns != null && sel.Columns.Length != 0 && sel.Columns.Length < designer.ReportItem.TableColumns.Count), false);
			}

			/// <summary>
			/// Same rule for rows: selecting every row disables deletion.
			/// </summary>
			private CommandState UpdateDeleteRowsStatus(int id)
			{
				var sel = ((IGridDesigner)designer).GetSelection();
				return new CommandState((sel.Rows != null && sel.Rows.Length != 0 && designer.tableRows != null && sel.Rows.Length < designer.tableRows.Length), false);
			}

			/// <summary>
			/// Delete is visible in every case and available unless the table itself is the primary
			/// selection.
			/// </summary>
			private CommandState UpdateDeleteStatus(int id)
			{
				var available = !ReferenceEquals(designer.SelectionService.PrimarySelection, table);
				return new CommandState(true, available, false);
			}

			private CommandState UpdateCopyCutStatus(int id)
			{
				var supported = false;
				var selection = ((IGridDesigner)designer).GetSelection();
				if (selection.Cells != null)
				{
					if (selection.Cells.Length != 0)
						supported = true;
				}

				return new CommandState(true, supported, false);
			}

			/// <summary>
			/// Paste needs exactly one selected cell and a clipboard report item collection with
			/// exactly one item, the same count DeserializeClipboard requires.
			/// </summary>
			private CommandState UpdatePasteStatus(int id)
			{
				var supported = false;
				var selection = ((IGridDesigner)designer).GetSelection();
				if (selection.Cells != null)
				{
					if (selection.Cells.Length == 1)
					{
						if ((DataObjectService != null) && DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
						{
							var serializedData = Clipboard.GetDataObject().GetData(typeof(SerializedReportItemCollection)) as SerializedReportItemCollection;
							if (serializedData != null && serializedData.Count == 1)
							{
								supported = true;
							}
						}
					}
				}
				return new CommandState(true, supported, false);
			}
			#endregion

			#region Utilities

			/// <summary>
			/// rows is one section whose first row sits at grid row originRow. Each master cell is
			/// mapped to its grid column, and every selected cell gets borders on the edges that
			/// face outside the selection. covered[r] holds the grid columns of a later row that
			/// are taken by row spans from above. Null or empty input returns without change.
			/// </summary>
			private static void ApplyBorderStyles(box.TableRowCollection rows, SelectionShape selection, int originRow, BorderDefaults.BorderStyleElements s, string defaultWidth)
			{
				if (rows == null)
					return;
				if (selection == null)
					return;
				if (rows.Count == 0)
					return;
				// The Style descriptor is fetched once and reused, so every style change goes
				// through PropertyDescriptor.SetValue.
				var propertyDescriptor = TypeDescriptor.GetProperties(typeof(box.ReportItem))[@"Style"];
				var covered = new HashSet<int>[rows.Count];
				for (var i = 0; i < rows.Count; i++)
				{
					var row = rows[i];
					var skippedMasterCellsCount = 0;
					for (var j = 0; j < row.TableCells.Count; j++)
					{
						var cell = row.TableCells[j];
						while (covered[i] != null && covered[i].Contains(j + skippedMasterCellsCount))
							skippedMasterCellsCount++;
						// TableCells holds only master cells, so the grid column is the position
						// in the list plus the columns taken by earlier spans, including spans
						// coming down from rows above. Example: if cell 0 spans 3 columns, list
						// position 1 is grid column 3 (1 + 2).
						for (var r = i + 1; r < i + cell.RowSpan && r < rows.Count; r++)
						{
							// The set for a covered row is created on first use. Spans that run
							// past the last row of the section are cut off by the bounds of this
							// loop.
							if (covered[r] == null)
								covered[r] = new HashSet<int>();
							for (var c = 0; c < cell.ColSpan; c++)
								covered[r].Add(j + skippedMasterCellsCount + c);
						}
						if (selection.ContainsCell(originRow + i, j + skippedMasterCellsCount))
						{
							// The last two arguments are the first and last grid rows of the
							// section, so cells on those rows always get a top or bottom border.
							var borderFlags = CalculateBorderFlags(selection, originRow + i, j + skippedMasterCellsCount, cell.ColSpan, originRow, originRow + rows.Count - 1);
							ApplyStylesToCell(cell, borderFlags, s, defaultWidth, propertyDescriptor);
						}
						// Adds the extra columns this cell spans, so later list positions move
						// right by that amount.
						skippedMasterCellsCount += cell.ColSpan - 1;
					}
				}
			}

			/// <summary>
			/// Left and right are flagged when the neighbouring column, after the span, is outside
			/// the selection. Top and bottom are flagged unless every spanned column has a selected
			/// neighbour. Example: a cell at column 3 with colSpan 2, where only column 3 is
			/// selected in the row above, gives beforeTop 1, not 2, so Top is set.
			/// </summary>
			private static BorderFlags CalculateBorderFlags(SelectionShape selection, int row, int column, int colSpan, int firstRowIndex, int lastRowIndex)
			{
				var flags = BorderFlags.None;

				if (!selection.ContainsCell(row, column - 1))
					flags |= BorderFlags.Left;
				if (!selection.ContainsCell(row, column + colSpan))
					flags |= BorderFlags.Right;

				int beforeTop = 0, beforeBottom = 0;
				for (int i = 0; i < colSpan; i++)
				{
					if (selection.ContainsCell(row - 1, column + i))
						beforeTop++;
					if (selection.ContainsCell(row + 1, column + i))
						beforeBottom++;
				}
				if (beforeTop != colSpan)
					flags |= BorderFlags.Top;
				if (beforeBottom != colSpan)
					flags |= BorderFlags.Bottom;

				if (row == firstRowIndex)
					flags |= BorderFlags.Top;
				if (row == lastRowIndex)
					flags |= BorderFlags.Bottom;
				return flags;
			}

			/// <summary>
			/// Clones the style of the cell's first report item, writes style, color and width on
			/// each flagged side, then stores the clone. With no flags the cell is left alone. The
			/// cell must hold at least one report item.
			/// </summary>
			private static void ApplyStylesToCell(box.TableCell cell, BorderFlags borderFlags, BorderDefaults.BorderStyleElements s, string defaultWidth, PropertyDescriptor propertyDescriptor)
			{
				if (borderFlags == BorderFlags.None)
					return;
				var style = DesignerHelpers.Clone(cell.ReportItems[0].Style) as box.Style;
				if ((borderFlags & BorderFlags.Top) == BorderFlags.Top)
				{
					style.BorderStyle.Top = Enterprise.Data.Expressions.ExpressionInfo.FromString(s.Style);
					style.BorderColor.Top = Enterprise.Data.Expressions.ExpressionInfo.FromString(s.Color);
					style.BorderWidth.Top = Enterprise.Data.Expressions.ExpressionInfo.FromString(defaultWidth);
				}
				if ((borderFlags & BorderFlags.Bottom) == BorderFlags.Bottom)
				{
					style.BorderStyle.Bottom = Enterprise.Data.Expressions.ExpressionInfo.FromString(s.Style);
					style.BorderColor.Bottom = Enterprise.Data.Expressions.ExpressionInfo.FromString(s.Color);
					style.BorderWidth.Bottom = Enterprise.Data.Expressions.ExpressionInfo.FromString(defaultWidth);
				}
				if ((borderFlags & BorderFlags.Left) == BorderFlags.Left)
				{
					style.BorderStyle.Left = Enterprise.Data.Expressions.ExpressionInfo.FromString(s.Style);
					style.BorderColor.Left = Enterprise.Data.Expressions.ExpressionInfo.FromString(s.Color);
					style.BorderWidth.Left = Enterprise.Data.Expressions.ExpressionInfo.FromString(defaultWidth);
				}
				if ((borderFlags & BorderFlags.Right) == BorderFlags.Right)
				{
					style.BorderStyle.Right = Enterprise.Data.Expressions.ExpressionInfo.FromString(s.Style);
					style.BorderColor.Right = Enterprise.Data.Expressions.ExpressionInfo.FromString(s.Color);
					style.BorderWidth.Right = Enterprise.Data.Expressions.ExpressionInfo.FromString(defaultWidth);
				}
				propertyDescriptor.SetValue(cell.ReportItems[0], style);
			}

			/// <summary>
			/// Resets the master cell at the region's top-left to 1x1 and puts a clone of it at
			/// every other position of the region. It then rebuilds each affected row's TableCells
			/// from the matrix. reportItems receives the first cell's item and the item of each
			/// clone that has exactly one.
			/// </summary>
			private void SplitCell(CellRegion range, ICollection<box.ReportItem> reportItems)
			{
				// The matrix starts at row 0 so its row indexes match the designer.tableRows
				// indexes used below.
				var matrix = GetMatrix(GetRows(0, range.LastRow), table.TableColumns.Count);
				var anchorRow = designer.tableRows[range.FirstRow].Row;
				var firstCell = matrix[range.FirstRow, range.FirstColumn];
				firstCell.ColSpan = 1;
				firstCell.RowSpan = 1;
				reportItems.Add(firstCell.ReportItems[0]);
				for (var i = range.FirstRow; i <= range.LastRow; i++)
				{
					var row = designer.tableRows[i].Row;
					for (var j = range.FirstColumn; j <= range.LastColumn; j++)
					{
						// Only the anchor position keeps the original cell; every other position
						// gets a clone.
						if (!ReferenceEquals(row, anchorRow) || j != range.FirstColumn)
						{
							var cell = designer.CloneCell(firstCell);
							if (cell.ReportItems.Count == 1)
								reportItems.Add(cell.ReportItems[0]);
							matrix[i, j] = cell;
						}
					}
				}
				// Null matrix entries are positions covered by spans, so they are skipped and
				// TableCells again lists only master cells, left to right.
				for (var i = range.FirstRow; i <= range.LastRow; i++)
				{
					var anchorrow = designer.tableRows[i].Row;
					anchorrow.TableCells.Clear();
					for (var j = 0; j < table.TableColumns.Count; j++)
					{
						var cell = matrix[i, j];
						if (cell != null)
						{
							anchorrow.TableCells.Add(cell);
						}
					}
				}
			}

			/// <summary>
			/// Inserts columnsCount columns, each as wide as the selected column, before or after
			/// it, then selects the first inserted column. Returns false if the designer is
			/// missing, the count is not positive, or the primary selection is not a TableColumn. A
			/// non-TableColumn selection is found after StartTransaction, so the finally block
			/// still ends the transaction.
			/// </summary>
			private bool InsertColumns(bool afterSelection, int columnsCount)
			{
				if (designer == null || designer.ReportItem == null)
					return false;

				if (columnsCount <= 0)
					return false;

				var uiService = (System.Windows.Forms.Design.IUIService)designer.GetDesignerHost().GetService(typeof(System.Windows.Forms.Design.IUIService));
				designer.StartTransaction();
				try
				{
					var isParentGrid = designer.IsParentGrid;
					var selectedColumn = designer.SelectionService.PrimarySelection as TableColumn;
					if (selectedColumn == null)
						return false;

					int columnIndex = selectedColumn.Index;
					if (columnIndex < 0)
						columnIndex = 0;

					box.TableColumn column = null;
					for(int i=0; i < columnsCount; i++) 
					{ 
					 // With afterSelection the index moves forward before each insert. Example:
					 // column 2 with count 2 inserts at 3 and then 4. Without it, each insert goes
					 // at 2 and pushes earlier ones right, which is why FindColumn locates the
					 // first column again afterwards.
					 if (afterSelection)
					 {
						columnIndex++;
					 }

						var tableColumn = new box.TableColumn();
						if (i == 0) 
						{ 
						 column = tableColumn;
						}
						tableColumn.Width = selectedColumn.Width;
						designer.InsertColumn(columnIndex, tableColumn);
						designer.InitializeColumnsAndRows(isParentGrid, false);
						designer.gridUI.Reset(true);
						// Outside a parent grid the table grows by one column width per inserted
						// column.
						if (!isParentGrid)
							designer.gridUI.AdjustWidth(selectedColumn.Width);
					}
					columnIndex = designer.FindColumn(column);
					if (columnIndex >= 0)
						designer.SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)designer).GetComponentForColumn(columnIndex) },
							SelectionTypes.Replace);
				}
				finally
				{
					// Runs on every exit, including early returns. Inside a parent grid the width
					// must lie between the minimal and maximal sizes; otherwise only the maximum
					// is checked. When the flag is false, the message is shown.
					var canRollbackTransaction = designer.IsParentGrid
						? designer.MaximalSize.Width >= designer.ComponentWidth && designer.MinimalSize.Width <= designer.ComponentWidth
						: designer.MaximalSize.Width >= designer.ComponentWidth;
					designer.EndTransaction(canRollbackTransaction);
					if (!canRollbackTransaction && uiService != null)
					{
						uiService.ShowMessage(CommonResources.TableOperationRollbackMessage,
												CommonResources.TableOperationCaption,
												MessageBoxButtons.OK);
					}
				}
				return true;
			}


			/// <summary>
			/// Inserts one row into the section collection of the selected row, before or after it,
			/// with the selected row's height, then selects it. Returns false if nothing suitable
			/// is selected or the row's parent is neither Details nor HeaderFooter.
			/// </summary>
			private bool InsertRow(bool afterSelection)
			{
				if (designer == null || designer.ReportItem == null)
					return false;

				var selectedRow = designer.SelectionService.PrimarySelection as TableRow;
				if (selectedRow == null || selectedRow.Row == null)
					return false;

				var uiService = (System.Windows.Forms.Design.IUIService)designer.GetDesignerHost().GetService(typeof(System.Windows.Forms.Design.IUIService));
				designer.StartTransaction();
				try
				{
					var isParentGrid = designer.IsParentGrid;
					var parent = GetParentRowCollection(selectedRow.Row);
					if (parent == null)
						return false;
					var index = parent.IndexOf(selectedRow.Row);
					if (afterSelection)
						index++;
					var count = table.TableColumns.Count;
					// Only when the target position is inside the collection and the row there
					// does not have one master cell per column, which means spans may cross the
					// insertion point.
					if (index != 0 && index != parent.Count && parent[index].TableCells.Count != table.TableColumns.Count)
					{
						var matrix = GetMatrix(parent, table.TableColumns.Count);
						for (var j = 0; j < table.TableColumns.Count; j++)
						{
							var cell = matrix[index, j];
							var row = index;

							// A null entry is covered by a span from above. Walking up reaches its
							// master, and RowSpan++ makes the span cover the new row. Example: a
							// cell in row 1 with RowSpan 2, inserting at index 2, becomes RowSpan
							// 3.
							if (cell == null)
							{
								while (matrix[row, j] == null)
									row--;
								cell = matrix[row, j];
								cell.RowSpan++;
							}
							j += cell.ColSpan - 1;
						}
						// The new row gets only as many default cells as the target row's master
						// cells cover. Example: 4 columns with one covered by a span gives 3.
						count = parent[index].TableCells.Sum(n => n.ColSpan);
					}
					var newRow = designer.InitializeDefaultRow(count);
					newRow.Height = selectedRow.Height;
					parent.Insert(index, newRow);
					designer.InitializeColumnsAndRows(false, isParentGrid);
					designer.gridUI.Reset(true);
					index = designer.FindRow(newRow);
					if (index >= 0)
						designer.SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)designer).GetComponentForRow(index) },
							SelectionTypes.Replace);
					if (!isParentGrid)
						designer.gridUI.AdjustHeight(selectedRow.Height);
				}
				finally
				{
					var canRollbackTransaction = designer.IsParentGrid
						? designer.MaximalSize.Height >= designer.ComponentHeight && designer.MinimalSize.Height <= designer.ComponentHeight
						: designer.MaximalSize.Height >= designer.ComponentHeight;
					designer.EndTransaction(canRollbackTransaction);
					if (!canRollbackTransaction && uiService != null)
					{
						uiService.ShowMessage(CommonResources.TableOperationRollbackMessage,
											  CommonResources.TableOperationCaption,
											  MessageBoxButtons.OK);
					}
				}
				return true;
			}

			/// <summary>
			/// Returns the TableRows of the Details or HeaderFooter that owns the row, and null for
			/// any other parent.
			/// </summary>
			private static box.TableRowCollection GetParentRowCollection(box.TableRow row)
			{
				if (row == null)
					return null;
				if (row.Parent is box.Details)
					return (row.Parent as box.Details).TableRows;
				if (row.Parent is box.HeaderFooter)
					return (row.Parent as box.HeaderFooter).TableRows;
				return null;
			}

			/// <summary>
			/// An empty collection gets one default row; a non-empty one has all its rows removed.
			/// </summary>
			private void ResetCollectionRows(box.TableRowCollection collection)
			{
				if (designer == null || designer.ReportItem == null)
					return;

				if (collection == null)
					return;

				designer.StartTransaction();
				try
				{
					if (collection.Count == 0)
					{
						AddRowToCollection(collection, designer.IsParentGrid);
					}
					else
					{
						RemoveRowsFromCollection(collection, designer.IsParentGrid);
					}
				}
				finally
				{
					designer.EndTransaction();
				}
			}

			/// <summary>
			/// Appends a default row, rebuilds the grid, selects the new row and, outside a parent
			/// grid, grows the table by its height.
			/// </summary>
			private void AddRowToCollection(box.TableRowCollection collection, bool isParentGrid)
			{
				if (collection == null)
					return;
				var newRow = designer.InitializeDefaultRow();
				collection.Add(newRow);
				designer.InitializeColumnsAndRows(false, isParentGrid);
				designer.gridUI.Reset(true);
				var selIndex = designer.FindRow(newRow);
				if (selIndex >= 0)
					designer.SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)designer).GetComponentForRow(selIndex) },
						SelectionTypes.Replace);
				if (!isParentGrid)
					designer.gridUI.AdjustHeight(newRow.Height);
			}

			/// <summary>
			/// Removes every row of the collection, destroying their cells and adding up their
			/// heights. In a table with no groups, nothing is removed unless
			/// HasMultipleDefaultCollections is true.
			/// </summary>
			private void RemoveRowsFromCollection(box.TableRowCollection collection, bool isParentGrid)
			{
				if (collection == null || collection.Count == 0)
					return;
				if (designer.ReportItem.TableGroups.Count == 0)
				{
					// default collection
					if (!designer.ReportItem.HasMultipleDefaultCollections())
						return;
				}
				var affectedHeight = designer.DesignerCultureService.ZeroLength;
				// Read before removal, because the row can no longer be found afterwards. It is
				// clamped below to the last remaining row.
				var selIndex = designer.FindRow(collection[0]);
				// Goes backwards so that removing a row does not shift indexes still to be
				// visited.
				for (var i = collection.Count - 1; i >= 0; i--)
				{
					var row = collection[i];
					affectedHeight += row.Height;
					collection.Remove(row);
					designer.DestroyRowCells(row);
				}
				designer.InitializeColumnsAndRows(false, isParentGrid);
				if (selIndex >= designer.tableRows.Length)
					selIndex = designer.tableRows.Length - 1;
				designer.gridUI.Reset(true);
				designer.SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)designer).GetComponentForRow(selIndex) },
					SelectionTypes.Replace);
				if (!isParentGrid)
					designer.gridUI.AdjustHeight(designer.DesignerCultureService.ZeroLength - affectedHeight);
			}

			/// <summary>
			/// Replaces the content of the master cell at the region's top-left with the single
			/// clipboard report item. It destroys the old item, deserializes the new one at 0,0 and
			/// adds its designer. Returns true only when the item's minimal size fits the parent
			/// cell size. Any failed check returns false without change.
			/// </summary>
			private bool DeserializeClipboard(CellRegion selection)
			{
				var masterCell = GetMatrix(designer.tableRows.Select(n => n.Row).ToList(), table.TableColumns.Count)[selection.FirstRow, selection.FirstColumn];
				if (masterCell == null)
					return false;
				if (DataObjectService != null)
				{
					if (DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
					{
						var data = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
						if (data != null && data.ObjectType == typeof(SerializedReportItemCollection))
						{
							var serializedData = data.SerializedData as SerializedReportItemCollection;
							if (serializedData != null && serializedData.Count == 1)
							{
								var host = designer.GetDesignerHost();
								DesignerHelpers.DestroyRecursively(host, selection.Designer.Component as box.ReportItem, null, true);
								masterCell.ReportItems.Clear();
								ReportItemDesigner newDesigner;
								var isSetSite = false;
								// A cell with no site borrows the table's site during
								// deserialization and has it cleared again afterwards.
								if (masterCell.Site == null)
								{
									masterCell.Site = designer.ReportItem.Site;
									isSetSite = true;
								}
								var reportItem = serializedData[0].Deserialize(masterCell, designer);
								var fits = false;
								if (reportItem != null)
								{
									if ((newDesigner = host.GetDesigner(reportItem) as ReportItemDesigner) != null)
									{
										reportItem.Top = reportItem.Left = designer.DesignerCultureService.ZeroLength;
										selection.Designer = newDesigner;
										designer.Controls.Add(newDesigner);
										var minSize = newDesigner.MinimalSize;
										newDesigner.GetParentCellSize(out var width, out var height);
										fits = minSize.Width <= width && minSize.Height <= height;
									}
								}
								if (isSetSite)
									masterCell.Site = null;
								return fits;
							}
						}
					}
				}
				return false;
			}
			#endregion

			/// <summary>
			/// Holds the current selection as row indexes and sorted column indexes. They are
			/// filled only when more than one cell is selected and the cells form a rectangle with
			/// contiguous columns; otherwise both stay empty.
			/// </summary>
			private sealed class SortedCellsSelection
			{
				private readonly TableDesigner designer;
				private int[] rows;
				private int[] columns;

				public static TableActionList.SortedCellsSelection GetCurrent(TableDesigner designer)
				{
					return new TableActionList.SortedCellsSelection(designer);
				}

				private SortedCellsSelection(TableDesigner designer)
				{
					if (designer == null)
						throw new ArgumentNullException("designer");
					this.designer = designer;
					InitializeColumnsAndRows();
				}

				public ICollection Rows
				{
					get { return rows; }
				}

				public int[] Columns
				{
					get { return columns; }
				}


				private void InitializeColumnsAndRows()
				{
					rows = new int[0];
					columns = new int[0];
					if (designer == null || designer.ReportItem == null)
						return;
					var selection = ((IGridDesigner)designer).GetSelection();
					if (selection.Cells == null)
						return;
					if (selection.Cells.Length <= 1)
						return;
					// Each selected cell's first column is put under its first row, so a merged
					// cell counts once, at its top-left.
					var rowsCollection = new IList<int>[designer.tableRows.Length];
					for (var i = 0; i < selection.Cells.Length; i++)
					{
						if (rowsCollection[selection.Cells[i].FirstRow] == null)
							rowsCollection[selection.Cells[i].FirstRow] = new List<int>();
						rowsCollection[selection.Cells[i].FirstRow].Add(selection.Cells[i].FirstColumn);
					}
					EnsureShape(rowsCollection);
				}

				/// <summary>
				/// Every non-empty row must list the same columns in the same order as the first
				/// one, otherwise the method returns with both arrays empty. The sorted columns
				/// must then be contiguous. Only for a single row is the step taken from the real
				/// cell's ColSpan; otherwise it is 1. Example: one row with columns {0,2}, where
				/// cell 0 has ColSpan 2, passes because 0+2=2.
				/// </summary>
				private void EnsureShape(IList<IList<int>> rowsCollection)
				{
					var selectedRows = new List<int>();
					var colRange = new List<int>();
					for (var i = 0; i < rowsCollection.Count; i++)
					{
						if (rowsCollection[i] == null)
							continue;
						if (rowsCollection[i].Count == 0)
							continue;
						if (selectedRows.Count > 0)
						{
							if (rowsCollection[i].Count != colRange.Count)
								return;
							for (var j = 0; j < rowsCollection[i].Count; j++)
							{
								if (!rowsCollection[i][j].Equals(colRange[j]))
									return;
							}
						}
						else
						{
							for (var j = 0; j < rowsCollection[i].Count; j++)
							{
								colRange.Add(rowsCollection[i][j]);
							}
						}
						selectedRows.Add(i);
					}
					columns = colRange.ToArray();
					Array.Sort<int>(columns);
					var colSpan = 1;
					for (var i = 0; i < columns.Length - 1; i++)
					{
						if (selectedRows.Count == 1)
							colSpan = GetTableCell(designer.tableRows[selectedRows[0]].Row.TableCells, columns[i]).ColSpan;
						if (columns[i] + colSpan != columns[i + 1])
						{
							columns = new int[0];
							return;
						}
					}
					rows = selectedRows.ToArray();
				}
			}

			/// <summary>
			/// Passes row and column index lookups to grid, which must be assigned before either
			/// method is called.
			/// </summary>
			internal sealed class ComponentLocator
			{
				public IGridDesigner grid;

				internal object GetRowComponent(int index)
				{
					return grid.GetComponentForRow(index);
				}

				internal object GetColumnComponent(int index)
				{
					return grid.GetComponentForColumn(index);
				}
			}
		}
	}
}
