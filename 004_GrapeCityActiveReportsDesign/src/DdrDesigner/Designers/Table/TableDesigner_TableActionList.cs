/*
 * Implements editing actions for the table designer's action list: applying borders to a cell's
 * item style, splitting a merged cell, inserting columns and rows, emptying or re-filling a row
 * collection, and pasting one report item from the clipboard into a cell. Several edits work on a
 * cell matrix from GetMatrix, in which a null entry marks a grid position covered by another
 * cell's span. They then rebuild row cell lists or the designer's row and column state from that
 * matrix. Structural edits run between designer.StartTransaction and EndTransaction, and after
 * changing the model they call InitializeColumnsAndRows, then gridUI.Reset, then reselect the new
 * row or column. A nested SortedCellsSelection turns the current grid selection into row indexes
 * and sorted column indexes when every selected row has the same contiguous columns.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
	[global::System.ComponentModel.ToolboxItem(false)]
	internal sealed partial class TableDesigner : global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner, global::System.ComponentModel.Design.IDesigner, global::System.IDisposable, global::GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner, global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.IComponentUpdateProvider, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner, global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ILocalizationResources
	{
		internal sealed partial class TableActionList : global::GrapeCity.ActiveReports.Design.Win.Internal.ComponentActionList2
		{
			/// <summary>
			/// Sets style, color and width on each border side named in the flags of the first
			/// report item in the cell. Sides left out of the flags keep their current values, so
			/// Top|Left changes only those two sides.
			/// </summary>
			private static void ApplyStylesToCell(global::GrapeCity.ActiveReports.PageReportModel.TableCell cell, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.BorderFlags borders, global::GrapeCity.ActiveReports.Design.Win.Internal.BorderFormatting.BorderLook look, string width, global::System.ComponentModel.PropertyDescriptor styleProperty)
			{
				// With no side flagged the item's style is left untouched and no SetValue call is
				// made.
				if (borders == 0)
				{
					return ;
				}
				// Edits a clone so the item's existing Style object is not changed in place; the
				// change reaches the item only through the SetValue call at the end.
				global::GrapeCity.ActiveReports.PageReportModel.Style style = global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHelper.Clone(cell.ReportItems[0].Style) as global::GrapeCity.ActiveReports.PageReportModel.Style;
				// Each side is tested on its own, so any combination of the four flags can be
				// applied in one call.
				if ((borders & global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.BorderFlags.Top) == global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.BorderFlags.Top)
				{
					style.BorderStyle.Top = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(look.Style);
					style.BorderColor.Top = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(look.Color);
					style.BorderWidth.Top = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(width);
				}
				if ((borders & global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.BorderFlags.Bottom) == global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.BorderFlags.Bottom)
				{
					style.BorderStyle.Bottom = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(look.Style);
					style.BorderColor.Bottom = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(look.Color);
					style.BorderWidth.Bottom = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(width);
				}
				if ((borders & global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.BorderFlags.Left) == global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.BorderFlags.Left)
				{
					style.BorderStyle.Left = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(look.Style);
					style.BorderColor.Left = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(look.Color);
					style.BorderWidth.Left = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(width);
				}
				if ((borders & global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.BorderFlags.Right) == global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.BorderFlags.Right)
				{
					style.BorderStyle.Right = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(look.Style);
					style.BorderColor.Right = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(look.Color);
					style.BorderWidth.Right = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(width);
				}
				// The whole cloned style is written back in a single call through the supplied
				// property descriptor.
				styleProperty.SetValue(cell.ReportItems[0], style);
			}
			/// <summary>
			/// Turns a merged cell back into one cell per grid position in its range. The source
			/// cell keeps the top-left position with spans reset to 1, and every other position
			/// gets a clone of it. Each resulting report item is added to items. For example, a 2x2
			/// merged cell yields the source plus three clones, so four items when each clone has
			/// one item.
			/// </summary>
			private void SplitCell(global::GrapeCity.ActiveReports.Design.Win.Internal.GridCell cell, global::System.Collections.Generic.ICollection<global::GrapeCity.ActiveReports.PageReportModel.ReportItem> items)
			{
				// The matrix covers rows 0 through LastRow, so spans that start above the merged
				// range still occupy their positions.
				global::GrapeCity.ActiveReports.PageReportModel.TableCell[,] matrix = global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.GetMatrix(this.GetRows(0, cell.LastRow), this.table.TableColumns.Count);
				global::GrapeCity.ActiveReports.PageReportModel.TableRow firstRow = this.designer.tableRows[cell.FirstRow].Row;
				global::GrapeCity.ActiveReports.PageReportModel.TableCell sourceCell = matrix[cell.FirstRow, cell.FirstColumn];
				// Spans are reset before cloning, so every clone starts as a 1x1 cell.
				sourceCell.ColSpan = 1;
				sourceCell.RowSpan = 1;
				items.Add(sourceCell.ReportItems[0]);
				for (int rowIndex = cell.FirstRow; rowIndex <= cell.LastRow; rowIndex++)
				{
					global::GrapeCity.ActiveReports.PageReportModel.TableRow row = this.designer.tableRows[rowIndex].Row;
					for (int columnIndex = cell.FirstColumn; columnIndex <= cell.LastColumn; columnIndex++)
					{
						// Skips the top-left position, which the source cell already holds.
						if (row != firstRow || columnIndex != cell.FirstColumn)
						{
							global::GrapeCity.ActiveReports.PageReportModel.TableCell clone = this.designer.CloneCell(sourceCell);
							// Only clones holding exactly one report item add to items.
							if (clone.ReportItems.Count == 1)
							{
								items.Add(clone.ReportItems[0]);
							}

							// Filling the matrix marks the position as holding a real cell, so the
							// rebuild below adds the clone to its row.
							matrix[rowIndex, columnIndex] = clone;
						}
					}
				}
				// Rebuilds each affected row from the matrix in column order. Null entries are
				// positions still covered by spans from outside the range, so they are skipped
				// rather than added.
				for (int rowIndex = cell.FirstRow; rowIndex <= cell.LastRow; rowIndex++)
				{
					global::GrapeCity.ActiveReports.PageReportModel.TableRow row = this.designer.tableRows[rowIndex].Row;
					row.TableCells.Clear();
					for (int columnIndex = 0; columnIndex < this.table.TableColumns.Count; columnIndex++)
					{
						global::GrapeCity.ActiveReports.PageReportModel.TableCell tableCell = matrix[rowIndex, columnIndex];
						if (tableCell != null)
						{
							row.TableCells.Add(tableCell);
						}
					}
				}
			}
			/// <summary>
			/// Inserts count columns beside the selected column, each as wide as the selected one.
			/// Returns false when there is no table, count is not positive, or no column is
			/// selected. Otherwise it returns true, even when the size check in the finally block
			/// fails.
			/// </summary>
			private bool InsertColumns(bool after, int count)
			{
				if (this.designer == null || this.designer.ReportItem == null)
				{
					return false;
				}
				if (count <= 0)
				{
					return false;
				}
				// Fetched before the transaction so the finally block can show its message; when
				// the service is null no message is shown.
				global::System.Windows.Forms.Design.IUIService uiService = (global::System.Windows.Forms.Design.IUIService)this.designer.GetDesignerHost().GetService(typeof(global::System.Windows.Forms.Design.IUIService));
				this.designer.StartTransaction();
				try
				{
					bool isParentGrid = this.designer.IsParentGrid;
					// Returning false here still passes through the finally block, so the started
					// transaction is ended.
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableColumn selectedColumn = this.designer.SelectionService.PrimarySelection as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableColumn;
					if (selectedColumn == null)
					{
						return false;
					}

					int index = selectedColumn.Index;
					// A negative index is clamped so insertion starts at the first column.
					if (index < 0)
					{
						index = 0;
					}

					global::GrapeCity.ActiveReports.PageReportModel.TableColumn firstInserted = null;
					// With after set, the index moves on each pass, so the new columns follow one
					// another to the right of the selection. Without it, every column goes in at
					// the same index and pushes the earlier ones right. For example, with count 3
					// and index 2, firstInserted ends up at 4.
					for (int i = 0; i < count; i++)
					{
						if (after)
						{
							index++;
						}

						global::GrapeCity.ActiveReports.PageReportModel.TableColumn column = new global::GrapeCity.ActiveReports.PageReportModel.TableColumn();
						if (i == 0)
						{
							firstInserted = column;
						}

						column.Width = selectedColumn.Width;
						this.designer.InsertColumn(index, column);
						// Designer row and column state and the grid UI are rebuilt after every
						// insertion, so the next pass works on the current layout.
						this.designer.InitializeColumnsAndRows(isParentGrid, false);
						this.designer.gridUI.Reset(true);
						// Only a table not hosted in a parent grid grows its own width, by one
						// selected-column width per inserted column.
						if (!isParentGrid)
						{
							this.designer.gridUI.AdjustWidth(selectedColumn.Width);
						}
					}

					// Looks the first new column up again, because its position depends on the
					// insertion order above.
					index = this.designer.FindColumn(firstInserted);
					if (index >= 0)
					{
						this.designer.SelectionService.SetSelectedComponents(new object[] {((global::GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner)this.designer).GetComponentForColumn(index)}, global::System.ComponentModel.Design.SelectionTypes.Replace);
					}
				}
				finally
				{
					// Inside a parent grid the new width must lie between the minimal and maximal
					// widths. Otherwise only the maximum is checked. The result is passed to
					// EndTransaction, and when it is false the rollback message resource is shown.
					bool fits = this.designer.IsParentGrid ? this.designer.MaximalSize.Width >= this.designer.ComponentWidth && this.designer.MinimalSize.Width <= this.designer.ComponentWidth : this.designer.MaximalSize.Width >= this.designer.ComponentWidth;
					this.designer.EndTransaction(fits);
					if (!fits && uiService != null)
					{
						uiService.ShowMessage(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.TableOperationRollbackMessage, global::GrapeCity.ActiveReports.Design.Resources.CommonResources.TableOperationCaption, global::System.Windows.Forms.MessageBoxButtons.OK);
					}
				}

				return true;
			}
			/// <summary>
			/// Inserts one default row before or after the selected row in the same Details or
			/// HeaderFooter collection. The new row takes the selected row's height. Returns false
			/// when nothing usable is selected or the row's parent is neither kind.
			/// </summary>
			private bool InsertRow(bool after)
			{
				if (this.designer == null || this.designer.ReportItem == null)
				{
					return false;
				}
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow selectedRow = this.designer.SelectionService.PrimarySelection as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow;
				if (selectedRow == null || selectedRow.Row == null)
				{
					return false;
				}
				global::System.Windows.Forms.Design.IUIService uiService = (global::System.Windows.Forms.Design.IUIService)this.designer.GetDesignerHost().GetService(typeof(global::System.Windows.Forms.Design.IUIService));
				this.designer.StartTransaction();
				try
				{
					bool isParentGrid = this.designer.IsParentGrid;
					global::GrapeCity.ActiveReports.PageReportModel.TableRowCollection rows = GetParentRowCollection(selectedRow.Row);
					if (rows == null)
					{
						return false;
					}
					// An index equal to rows.Count appends at the end of the collection.
					int index = rows.IndexOf(selectedRow.Row);
					if (after)
					{
						index++;
					}

					int cellCount = this.table.TableColumns.Count;
					// Spans only need attention when inserting between two rows and the row now at
					// that index has fewer cells than there are columns, so some of its positions
					// are covered by cells that start above it.
					if (index != 0 && index != rows.Count && rows[index].TableCells.Count != this.table.TableColumns.Count)
					{
						global::GrapeCity.ActiveReports.PageReportModel.TableCell[,] matrix = global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.GetMatrix(rows, this.table.TableColumns.Count);
						for (int column = 0; column < this.table.TableColumns.Count; column++)
						{
							// For example, with three columns and a cell in row 1 spanning rows 1
							// and 2 at column 0, inserting at index 2 finds matrix[2,0] null. It
							// walks up to row 1 and raises that RowSpan from 2 to 3, so the merged
							// cell also covers the new row.
							global::GrapeCity.ActiveReports.PageReportModel.TableCell cell = matrix[index, column];
							int spanRow = index;
							if (cell == null)
							{
								// Walks upward until it reaches the cell whose span covers this
								// position.
								for (; matrix[spanRow, column] == null; spanRow--)
								{
								}

								cell = matrix[spanRow, column];
								cell.RowSpan++;
							}

							// Skips the remaining columns covered by this cell's ColSpan.
							column += cell.ColSpan - 1;
						}

						// The new row needs cells only for the columns not covered by extended
						// spans, which is the total ColSpan of the cells in the row currently at
						// index. In the example above this gives 2.
						cellCount = global::System.Linq.Enumerable.Sum<global::GrapeCity.ActiveReports.PageReportModel.TableCell>(rows[index].TableCells, (global::GrapeCity.ActiveReports.PageReportModel.TableCell tableCell) => tableCell.ColSpan);
					}

					// Default rows elsewhere get one cell per table column, the initial value of
					// cellCount.
					global::GrapeCity.ActiveReports.PageReportModel.TableRow newRow = this.designer.InitializeDefaultRow(cellCount);
					newRow.Height = selectedRow.Height;
					rows.Insert(index, newRow);
					this.designer.InitializeColumnsAndRows(false, isParentGrid);
					this.designer.gridUI.Reset(true);
					index = this.designer.FindRow(newRow);
					if (index >= 0)
					{
						this.designer.SelectionService.SetSelectedComponents(new object[] {((global::GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner)this.designer).GetComponentForRow(index)}, global::System.ComponentModel.Design.SelectionTypes.Replace);
					}

					// Only a table not hosted in a parent grid grows its own height, by the new
					// row's height.
					if (!isParentGrid)
					{
						this.designer.gridUI.AdjustHeight(selectedRow.Height);
					}
				}
				finally
				{
					// Same size rule as for columns, applied to height.
					bool fits = this.designer.IsParentGrid ? this.designer.MaximalSize.Height >= this.designer.ComponentHeight && this.designer.MinimalSize.Height <= this.designer.ComponentHeight : this.designer.MaximalSize.Height >= this.designer.ComponentHeight;
					this.designer.EndTransaction(fits);
					if (!fits && uiService != null)
					{
						uiService.ShowMessage(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.TableOperationRollbackMessage, global::GrapeCity.ActiveReports.Design.Resources.CommonResources.TableOperationCaption, global::System.Windows.Forms.MessageBoxButtons.OK);
					}
				}

				return true;
			}
			/// <summary>
			/// Returns the row collection owning the row for the two parent kinds handled here, and
			/// null for any other parent or a null row.
			/// </summary>
			private static global::GrapeCity.ActiveReports.PageReportModel.TableRowCollection GetParentRowCollection(global::GrapeCity.ActiveReports.PageReportModel.TableRow row)
			{
				if (row == null)
				{
					return null;
				}
				if (row.Parent is global::GrapeCity.ActiveReports.PageReportModel.Details)
				{
					return (row.Parent as global::GrapeCity.ActiveReports.PageReportModel.Details).TableRows;
				}
				if (row.Parent is global::GrapeCity.ActiveReports.PageReportModel.HeaderFooter)
				{
					return (row.Parent as global::GrapeCity.ActiveReports.PageReportModel.HeaderFooter).TableRows;
				}

				return null;
			}
			/// <summary>
			/// Toggles a row collection inside one transaction. An empty collection gets one
			/// default row, and a non-empty one has all of its rows removed.
			/// </summary>
			private void ResetCollectionRows(global::GrapeCity.ActiveReports.PageReportModel.TableRowCollection rows)
			{
				if (this.designer == null || this.designer.ReportItem == null)
				{
					return ;
				}
				if (rows == null)
				{
					return ;
				}

				this.designer.StartTransaction();
				try
				{
					if (rows.Count == 0)
					{
						this.AddRowToCollection(rows, this.designer.IsParentGrid);
					}
					else
					{
						this.RemoveRowsFromCollection(rows, this.designer.IsParentGrid);
					}
				}
				finally
				{
					this.designer.EndTransaction();
				}
			}
			/// <summary>
			/// Appends one default row, rebuilds the designer layout, selects the new row and,
			/// outside a parent grid, grows the table by that row's height.
			/// </summary>
			private void AddRowToCollection(global::GrapeCity.ActiveReports.PageReportModel.TableRowCollection rows, bool isParentGrid)
			{
				if (rows == null)
				{
					return ;
				}
				global::GrapeCity.ActiveReports.PageReportModel.TableRow row = this.designer.InitializeDefaultRow();
				rows.Add(row);
				this.designer.InitializeColumnsAndRows(false, isParentGrid);
				this.designer.gridUI.Reset(true);
				int index = this.designer.FindRow(row);
				if (index >= 0)
				{
					this.designer.SelectionService.SetSelectedComponents(new object[] {((global::GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner)this.designer).GetComponentForRow(index)}, global::System.ComponentModel.Design.SelectionTypes.Replace);
				}

				if (!isParentGrid)
				{
					this.designer.gridUI.AdjustHeight(row.Height);
				}
			}
			/// <summary>
			/// Removes every row in the collection and destroys the cells of each row, then shrinks
			/// the table by their total height.
			/// </summary>
			private void RemoveRowsFromCollection(global::GrapeCity.ActiveReports.PageReportModel.TableRowCollection rows, bool isParentGrid)
			{
				if (rows == null || rows.Count == 0)
				{
					return ;
				}
				// Without table groups, rows are removed only when the table has more than one
				// default collection; otherwise the collection is kept as is.
				if (this.designer.ReportItem.TableGroups.Count == 0)
				{
					if (!global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableExtension.HasMultipleDefaultCollections(this.designer.ReportItem))
					{
						return ;
					}
				}

				global::GrapeCity.ActiveReports.PageReportModel.Length removedHeight = this.designer.DesignerCultureService.ZeroLength;
				// The designer index of the first removed row is taken before removal, so
				// selection can stay near the same place afterwards.
				int index = this.designer.FindRow(rows[0]);
				// Iterates from the end so removing a row does not shift the indexes still to
				// visit.
				for (int i = rows.Count - 1; i >= 0; i--)
				{
					global::GrapeCity.ActiveReports.PageReportModel.TableRow row = rows[i];
					removedHeight += row.Height;
					rows.Remove(row);
					this.designer.DestroyRowCells(row);
				}

				this.designer.InitializeColumnsAndRows(false, isParentGrid);
				// Clamps the saved index to the last remaining designer row when the removed rows
				// were at the end of the table.
				if (index >= this.designer.tableRows.Length)
				{
					index = this.designer.tableRows.Length - 1;
				}

				this.designer.gridUI.Reset(true);
				this.designer.SelectionService.SetSelectedComponents(new object[] {((global::GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner)this.designer).GetComponentForRow(index)}, global::System.ComponentModel.Design.SelectionTypes.Replace);
				if (!isParentGrid)
				{
					// The adjustment is negative: removing rows of heights 1 and 2 adjusts by zero
					// minus 3, that is -3.
					this.designer.gridUI.AdjustHeight(this.designer.DesignerCultureService.ZeroLength - removedHeight);
				}
			}
			/// <summary>
			/// Replaces the report item at the cell's top-left position with a single report item
			/// deserialized from the clipboard. Returns true only when the new item's minimal size
			/// fits the parent cell size. It returns false for a covered position, clipboard
			/// content of another kind, a count other than one, or an item without a
			/// ReportItemDesigner.
			/// </summary>
			private bool DeserializeClipboard(global::GrapeCity.ActiveReports.Design.Win.Internal.GridCell cell)
			{
				// A null matrix entry means the position is covered by another cell's span, so
				// there is nothing to paste into.
				global::GrapeCity.ActiveReports.PageReportModel.TableCell targetCell = global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.GetMatrix(global::System.Linq.Enumerable.ToList<global::GrapeCity.ActiveReports.PageReportModel.TableRow>(global::System.Linq.Enumerable.Select<global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow, global::GrapeCity.ActiveReports.PageReportModel.TableRow>(this.designer.tableRows, (global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow tableRow) => tableRow.Row)), this.table.TableColumns.Count)[cell.FirstRow, cell.FirstColumn];
				if (targetCell == null)
				{
					return false;
				}
				if (this.DataObjectService == null || !this.DataObjectService.CheckDataObjectCategory(global::System.Windows.Forms.Clipboard.GetDataObject(), global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator.Category.ReportItem))
				{
					return false;
				}
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator navigator = this.DataObjectService.GetDataObjectNavigator(global::System.Windows.Forms.Clipboard.GetDataObject());
				if (navigator == null || navigator.ObjectType != typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.SerializedReportItemCollection))
				{
					return false;
				}
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.SerializedReportItemCollection serializedItems = navigator.SerializedData as global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.SerializedReportItemCollection;
				// Only a collection holding exactly one serialized item is pasted.
				if (serializedItems == null || serializedItems.Count != 1)
				{
					return false;
				}

				global::System.ComponentModel.Design.IDesignerHost host = this.designer.GetDesignerHost();
				// The cell's current item and its children are destroyed, and the cell is emptied,
				// before the new item is deserialized into it.
				global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHelper.DestroyRecursively(host, cell.Designer.Component as global::GrapeCity.ActiveReports.PageReportModel.ReportItem, (global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner)null, true);
				targetCell.ReportItems.Clear();
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner itemDesigner;
				bool siteAssigned = false;
				// A cell without a site temporarily borrows the table's site for deserialization.
				// The flag ensures only a site assigned here is cleared again.
				if (targetCell.Site == null)
				{
					targetCell.Site = this.designer.ReportItem.Site;
					siteAssigned = true;
				}

				global::GrapeCity.ActiveReports.PageReportModel.ReportItem item = serializedItems[0].Deserialize(targetCell, this.designer);
				bool fits = false;
				if (item != null)
				{
					if ((itemDesigner = host.GetDesigner(item) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner) != null)
					{
						// The pasted item is placed at the cell's origin, whatever position it was
						// copied with.
						item.Top = item.Left = this.designer.DesignerCultureService.ZeroLength;
						cell.Designer = itemDesigner;
						this.designer.Controls.Add(itemDesigner);
						global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize minimalSize = itemDesigner.MinimalSize;
						global::GrapeCity.ActiveReports.PageReportModel.Length cellWidth;
						global::GrapeCity.ActiveReports.PageReportModel.Length cellHeight;
						itemDesigner.GetParentCellSize(out cellWidth, out cellHeight);
						// The item fits only when its minimal width and height are both within the
						// parent cell size.
						fits = minimalSize.Width <= cellWidth && minimalSize.Height <= cellHeight;
					}
				}

				if (siteAssigned)
				{
					targetCell.Site = null;
				}

				return fits;
			}
			/// <summary>
			/// Reads the model row through the designer's row list, so the index follows the
			/// designer's row order.
			/// </summary>
			private global::GrapeCity.ActiveReports.PageReportModel.TableRow GetTableRow(int index)
			{
				return this.designer.tableRows[index].Row;
			}
			/// <summary>
			/// Reads the column straight from the table model's column collection.
			/// </summary>
			private global::GrapeCity.ActiveReports.PageReportModel.TableColumn GetTableColumn(int index)
			{
				return this.designer.ReportItem.TableColumns[index];
			}
			/// <summary>
			/// Builds a key from the section and group number of the designer row where the cell
			/// starts.
			/// </summary>
			private global::SectionGroupKey<global::GrapeCity.ActiveReports.Design.TableSection, int> GetSectionGroupKey(global::GrapeCity.ActiveReports.Design.Win.Internal.GridCell cell)
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow row = this.designer.tableRows[cell.FirstRow];
				return new global::SectionGroupKey<global::GrapeCity.ActiveReports.Design.TableSection, int>(row.TableSection, row.GroupNumber);
			}
			/// <summary>
			/// Builds the same section and group key from the row where the cell starts.
			/// </summary>
			private global::SectionGroupKey<global::GrapeCity.ActiveReports.Design.TableSection, int> GetSectionGroupKeyForRow(global::GrapeCity.ActiveReports.Design.Win.Internal.GridCell cell)
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow row = this.designer.tableRows[cell.FirstRow];
				return new global::SectionGroupKey<global::GrapeCity.ActiveReports.Design.TableSection, int>(row.TableSection, row.GroupNumber);
			}
			private sealed partial class SortedCellsSelection
			{
				/// <summary>
				/// Each call creates a new snapshot of the designer's current selection.
				/// </summary>
				public static SortedCellsSelection GetCurrent(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner designer)
				{
					return new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.TableActionList.SortedCellsSelection(designer);
				}

				/// <summary>
				/// The selection is read once here; later changes to the grid selection are not
				/// reflected in Rows or Columns.
				/// </summary>
				private SortedCellsSelection(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner designer)
				{
					if (designer == null)
					{
						throw new global::System.ArgumentNullException("designer");
					}

					this.designer = designer;
					this.InitializeColumnsAndRows();
				}

				public global::System.Collections.ICollection Rows
				{
					get
					{
						return this.rows;
					}
				}

				public int[] Columns
				{
					get
					{
						return this.columns;
					}
				}

				private void InitializeColumnsAndRows()
				{
					// Both arrays start empty, so every early return below leaves an empty
					// selection.
					this.rows = new int[0];
					this.columns = new int[0];
					if (this.designer == null || this.designer.ReportItem == null)
					{
						return ;
					}
					global::GrapeCity.ActiveReports.Design.Win.Internal.GridSelection selection = ((global::GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner)this.designer).GetSelection();
					// A selection of one cell or none yields empty rows and columns.
					if (selection.Cells == null || selection.Cells.Length <= 1)
					{
						return ;
					}

					// Groups the starting column of each selected cell under the designer row
					// where that cell starts.
					global::System.Collections.Generic.IList<int>[] columnsByRow = new global::System.Collections.Generic.List<int>[this.designer.tableRows.Length];
					for (int i = 0; i < selection.Cells.Length; i++)
					{
						if (columnsByRow[selection.Cells[i].FirstRow] == null)
						{
							columnsByRow[selection.Cells[i].FirstRow] = new global::System.Collections.Generic.List<int>();
						}

						columnsByRow[selection.Cells[i].FirstRow].Add(selection.Cells[i].FirstColumn);
					}

					this.EnsureShape(columnsByRow);
				}

				/// <summary>
				/// Keeps the selection only if every non-empty row lists the same columns in the
				/// same order as the first such row and those columns are contiguous. On any
				/// mismatch both arrays stay empty.
				/// </summary>
				private void EnsureShape(global::System.Collections.Generic.IList<global::System.Collections.Generic.IList<int>> columnsByRow)
				{
					global::System.Collections.Generic.List<int> rowIndexes = new global::System.Collections.Generic.List<int>();
					global::System.Collections.Generic.List<int> columnIndexes = new global::System.Collections.Generic.List<int>();
					for (int row = 0; row < columnsByRow.Count; row++)
					{
						if (columnsByRow[row] != null && columnsByRow[row].Count != 0)
						{
							if (rowIndexes.Count > 0)
							{
								// Columns are compared in the order cells were selected, before
								// any sorting.
								if (columnsByRow[row].Count != columnIndexes.Count)
								{
									return ;
								}

								for (int i = 0; i < columnsByRow[row].Count; i++)
								{
									if (!columnsByRow[row][i].Equals(columnIndexes[i]))
									{
										return ;
									}
								}
							}
							else
							{
								for (int i = 0; i < columnsByRow[row].Count; i++)
								{
									columnIndexes.Add(columnsByRow[row][i]);
								}
							}

							rowIndexes.Add(row);
						}
					}

					// Sorting allows the contiguity check below to compare each column with the
					// next one.
					this.columns = columnIndexes.ToArray();
					global::System.Array.Sort<int>(this.columns);
					int span = 1;
					// For example, columns 0 and 2 pass in a single row when the cell at column 0
					// has ColSpan 2, since 0 + 2 = 2. Across several rows span stays 1, so the
					// same columns fail and are cleared while rows stay empty.
					for (int i = 0; i < this.columns.Length - 1; i++)
					{
						if (rowIndexes.Count == 1)
						{
							// Only a single-row selection uses the cell's ColSpan; across several
							// rows the step stays 1.
							span = global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner.GetTableCell(this.designer.tableRows[rowIndexes[0]].Row.TableCells, this.columns[i]).ColSpan;
						}

						if (this.columns[i] + span != this.columns[i + 1])
						{
							this.columns = new int[0];
							return ;
						}
					}

					// Rows are stored only after the columns pass the check.
					this.rows = rowIndexes.ToArray();
				}
			}
		}
	}
}
