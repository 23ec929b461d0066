/*
 * Keeps the table's model (header, groups, details and footer rows, plus columns) in step with the
 * designer grid when a group, a column or a cell's content changes. Column insertion and removal
 * first change TableColumns, then use PatchAllRows to add or remove one cell per row, using the
 * span matrix from GetMatrix so merged cells are widened or narrowed instead, and finally call the
 * column handlers. Deleting cell content swaps in a fresh default TextBox and rebuilds the row and
 * column components of that cell. The remaining members sum section heights, find wrapper indexes,
 * copy selected cells to the clipboard and pick a command UI context from the selection.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using PageContentAlignment = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Drawing.PageContentAlignment;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
	{
		/// <summary>
		/// Replaces one group and, only when its header or footer appears or disappears, rebuilds
		/// the grid and adjusts its height by the difference. Example: the old header has two
		/// 0.25in rows and the new one has none, so newHeight becomes -0.5in.
		/// </summary>
		internal void SetTableGroup(int groupNumber, TableGroup groupDefinition)
		{
			if (groupDefinition == null)
			{
				throw new ArgumentNullException(nameof(groupDefinition));
			}
			if (groupNumber < 0 || groupNumber >= ReportItem.TableGroups.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(groupNumber));
			}

			// Going from 2 header rows to 3 leaves this false, because only a change between none
			// and some rows is detected.
			bool needToReset = false;
			var newHeight = DesignerCultureService.ZeroLength;
			Length tableHeaderOrFooterHeight;
			// Both checks must read the old group before it is replaced below, since a removed
			// section can only be measured from the current rows.
			if ((ReportItem.TableGroups[groupNumber].Header.TableRows.Count > 0 &&
			    groupDefinition.Header.TableRows.Count == 0) ||
			    (ReportItem.TableGroups[groupNumber].Header.TableRows.Count == 0 &&
			     groupDefinition.Header.TableRows.Count > 0))
			{
				// A removed header is measured from the current rows, an added one from the new
				// definition's rows.
				tableHeaderOrFooterHeight = GetRowCollectionHeight(groupDefinition.Header.TableRows.Count == 0 ? ReportItem.TableGroups[groupNumber].Header.TableRows : groupDefinition.Header.TableRows);
				if (groupDefinition.Header.TableRows.Count == 0)
				{
					newHeight -= tableHeaderOrFooterHeight;
				}
				else
				{
					newHeight += tableHeaderOrFooterHeight;
				}
				needToReset = true;
			}
			if ((ReportItem.TableGroups[groupNumber].Footer.TableRows.Count > 0 &&
			     groupDefinition.Footer.TableRows.Count == 0) ||
			    (ReportItem.TableGroups[groupNumber].Footer.TableRows.Count == 0 &&
			     groupDefinition.Footer.TableRows.Count > 0))
			{
				tableHeaderOrFooterHeight = GetRowCollectionHeight(groupDefinition.Footer.TableRows.Count == 0 ? ReportItem.TableGroups[groupNumber].Footer.TableRows : groupDefinition.Footer.TableRows);
				if (groupDefinition.Footer.TableRows.Count == 0)
				{
					newHeight -= tableHeaderOrFooterHeight;
				}
				else
				{
					newHeight += tableHeaderOrFooterHeight;
				}
				needToReset = true;
			}
			// The reset comes after the assignment, so InitializeColumnsAndRows reads the new
			// group's rows.
			ReportItem.TableGroups[groupNumber] = groupDefinition;
			if (needToReset)
			{
				InitializeColumnsAndRows(false, false);
				gridUI.Reset(false);
				gridUI.AdjustHeight(newHeight);
			}
		}

		/// <summary>
		/// Sums the heights of the rows and returns zero for null or empty input.
		/// </summary>
		private Length GetRowCollectionHeight(TableRowCollection rows)
		{
			Length res = DesignerCultureService.ZeroLength;
			if (rows == null || rows.Count == 0)
			{
				return res;
			}
			foreach (var tableRow in rows)
			{
				res += tableRow.Height;
			}
			return res;
		}
		/// <summary>
		/// Adds the header and footer row heights of a group, not its details, and returns zero for
		/// a null group.
		/// </summary>
		private Length GetGroupHeight(TableGroup group)
		{
			Length res = DesignerCultureService.ZeroLength;
			if (group == null)
			{
				return res;
			}
			res += CalculateRowsHeight(group.Header.TableRows);
			res += CalculateRowsHeight(group.Footer.TableRows);
			return res;
		}
		private Length CalculateRowsHeight(TableRowCollection rows)
		{
			Length res = DesignerCultureService.ZeroLength;
			if (rows == null || rows.Count == 0)
			{
				return res;
			}
			foreach (var tableRow in rows)
			{
				res += tableRow.Height;
			}
			return res;
		}

		/// <summary>
		/// Searches the row wrappers linearly for the one holding this model row, skipping null
		/// slots, and returns -1 when it is absent or no wrappers exist.
		/// </summary>
		int FindRow(GrapeCity.ActiveReports.PageReportModel.TableRow row)
		{
			if (row == null || tableRows == null)
			{
				return -1;
			}
			for (var i = 0; i < tableRows.Length; i++)
			{
				if (tableRows[i] != null)
				{
					if (tableRows[i].Row == row)
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Same lookup as FindRow, over the column wrappers.
		/// </summary>
		int FindColumn(GrapeCity.ActiveReports.PageReportModel.TableColumn column)
		{
			if (column == null || tableColumns == null)
			{
				return -1;
			}
			for (var i = 0; i < tableColumns.Length; i++)
			{
				if (tableColumns[i] != null)
				{
					if (tableColumns[i].Column == column)
					{
						return i;
					}
				}
			}
			return -1;
		}

		void InsertColumn(int index, GrapeCity.ActiveReports.PageReportModel.TableColumn column)
		{
			// The model column is inserted first, so AddCellToRows sees the new count and
			// subtracts one to get the previous width.
			ReportItem.TableColumns.Insert(index, column);
			PatchAllRows(AddCellToRows, index);
			columnAddedHandler?.Invoke(index);
		}

		void RemoveColumn(int index)
		{
			// The column is removed first, so RemoveCellFromRows adds one to the count to get the
			// width before removal.
			ReportItem.TableColumns.RemoveAt(index);
			PatchAllRows(RemoveCellFromRows, index);
			columnRemovedHandler?.Invoke(index);
		}

		delegate void RowPatchAction(TableRowCollection rows, int parameter);
		/// <summary>
		/// Applies the action to the header, each group header, the details, each group footer in
		/// reverse order and the footer. A missing group header or footer is passed as null, and
		/// the actions return early on null.
		/// </summary>
		void PatchAllRows( RowPatchAction action, int parameter)
		{
			action(ReportItem.Header.TableRows, parameter);
			foreach (var group in ReportItem.TableGroups)
			{
				action(group.Header?.TableRows, parameter);
			}
			if (ReportItem.Details != null)
			{
				action(ReportItem.Details.TableRows, parameter);
			}
			foreach (var group in ReportItem.TableGroups.Reverse())
			{
				action(group.Footer?.TableRows, parameter);
			}
			action(ReportItem.Footer.TableRows, parameter);
		}

		/// <summary>
		/// Adds a cell for the new column to each row. Inserting at the right edge or at 0 adds a
		/// cell to every row. Otherwise it finds the cell that owns the position. Example: with 3
		/// old columns, inserting at 1 where cell A spans columns 0–1 gives a null matrix entry,
		/// the walk left reaches A, and A.ColSpan goes from 2 to 3.
		/// </summary>
		void AddCellToRows(TableRowCollection rows, int index)
		{
			if (rows == null || rows.Count == 0)
			{
				return;
			}
			// Count before the insertion, because the model column was already added.
			var colCount = ReportItem.TableColumns.Count - 1;
			var matrix = GetMatrix(rows, colCount);
			int r = 0 ;
			while(r < rows.Count)
			{
				if (index == colCount)
				{
					rows[r].TableCells.Add(CreateDefaultCell());
				}
				else if (index == 0)
				{
					rows[r].TableCells.Insert(0, CreateDefaultCell());
				}
				else
				{
					var prev = matrix[r, index];
					var rightIndex = index;
					if (prev == null)
					{
						while (rightIndex != 0 && matrix[r, rightIndex] == null)
						{
							rightIndex--;
						}
						prev = matrix[r, rightIndex];
					}
					if (prev.ColSpan > 1 && rightIndex != index)
					{ // if the cell that precedes current coll span current position add one column here
						prev.ColSpan++;
					}
					else
					{
						// For each row the owning cell spans, the new cell goes before the next
						// cell to its right, or at the end when no cell follows.
						for (var rowIndex = 0; rowIndex < prev.RowSpan; rowIndex++)
						{
							rightIndex = index;
							while (rightIndex != colCount && matrix[r + rowIndex, rightIndex] == null)
							{
								rightIndex++;
							}
							if (rightIndex == colCount)
							{
								rows[r + rowIndex].TableCells.Add(CreateDefaultCell());
							}
							else
							{
								var toRel = matrix[r + rowIndex, rightIndex];
								var toIndex = rows[r + rowIndex].TableCells.IndexOf(toRel);
								rows[r + rowIndex].TableCells.Insert(toIndex, CreateDefaultCell());
							}
						}
					}
					// Skips the rows already handled through prev's RowSpan.
					r += prev.RowSpan - 1;
				}
				r++;
			}
		}

		/// <summary>
		/// Removes the cell at the column from each row. A cell covering more columns only loses
		/// one from its ColSpan. Otherwise the cell leaves the row and its item is destroyed
		/// through the designer host.
		/// </summary>
		void RemoveCellFromRows(TableRowCollection rows, int index)
		{
			if (rows == null || rows.Count == 0)
			{
				return;
			}
			var colCount = ReportItem.TableColumns.Count + 1;
			var matrix = GetMatrix(rows, colCount);
			int r = 0, c;
			while (r < rows.Count)
			{
				var cell = matrix[r, index];
				if (cell == null)
				{
					c = index;
					// A null entry means a span from the left covers the position, so the walk
					// left reaches the owning cell.
					while(matrix[r, c] == null)
					{
						c--;
					}
					cell = matrix[r, c];
				}
				if (cell.ColSpan > 1)
				{
					cell.ColSpan--;
				}
				else
				{
					rows[r].TableCells.Remove(cell);
					DesignerUtilities.DestroyRecursively(
						GetDesignerHost(),
						cell.ReportItems[0], null, true);
				}
				// Skips the rows covered by the cell's RowSpan, since the cell was handled once.
				r += cell.RowSpan - 1;
				r++;
			}
		}

		/// <summary>
		/// Makes a default cell whose text box gets a copy of the style of the source cell's first
		/// item; the content is not copied.
		/// </summary>
		TableCell CloneCell(TableCell cell)
		{
			return CreateDefaultCell((DesignerUtilities.Clone(cell.ReportItems[0].Style) as Style));
		}

		/// <summary>
		/// Destroys the first item of each cell through the host, skipping empty cells; the row
		/// itself stays in the model.
		/// </summary>
		void DestroyRowCells(GrapeCity.ActiveReports.PageReportModel.TableRow row)
		{
			var host = GetDesignerHost();
			foreach (TableCell cell in row.TableCells)
			{
				if (cell.ReportItems.Count > 0)
				{
					DesignerUtilities.DestroyRecursively(host, cell.ReportItems[0], null, true);
				}
			}
		}

		TableCell CreateDefaultCell(Style style = null)
		{
			var cell = new TableCell();
			cell.ReportItems.Add(CreateDefaultCellItem(style));
			return cell;
		}

		/// <summary>
		/// Returns null without a designer host.
		/// </summary>
		ReportItem CreateDefaultCellItem(Style style = null)
		{
			var host = GetDesignerHost();
			if (host == null)
			{
				return null;
			}
			var item = new GrapeCity.ActiveReports.PageReportModel.TextBox();
			if (style != null)
			{
				item.Style = style;
			}
			item.Top = item.Left = DesignerCultureService.ZeroLength;
			// The item is added to the host's container before its designer is requested, so the
			// designer exists and can apply its defaults.
			host.Container.Add(item);
			item.LayerName = LayerName;
			if (host.GetDesigner(item) is ReportItemDesigner designer)
			{
				designer.InitializeComponentDefaults();
			}
			return item;
		}
		/// <summary>
		/// Looks up the model cell at the range's top-left corner and does nothing when a span
		/// covers that position. Otherwise it destroys the old item, puts in a default one, carries
		/// over the AutoMergeMode shadow property, and rebuilds the row and column components.
		/// </summary>
		void DeleteCellContent(ReportCellRange cell)
		{
			TableCell reportCell = GetMatrix(tableRows.Select((TableRow r) => r.Row).ToList(), tableColumns.Length)[cell.FirstRow, cell.FirstColumn];
			if (reportCell == null)
			{
				return;
			}
			Controls.Remove(cell.Designer);
			var host = GetDesignerHost();
			ReportItem old = cell.Designer.Component as ReportItem;
			DesignerUtilities.DestroyRecursively(host, old, null, true);
			reportCell.ReportItems.Clear();
			var newItem = CreateDefaultCellItem();
			cell.Designer = host.GetDesigner(newItem) as ReportItemDesigner;
			if (cell.Designer != null)
			{
				cell.Designer.ShadowProperties["AutoMergeMode"] = new TableCellDesigner(reportCell).AutoMergeProperty;
			}
			reportCell.ReportItems.Add(newItem);
			Controls.Add(cell.Designer);
			ReinitializeRowAndColumn(cell);
		}

		/// <summary>
		/// Copies the selected cells' items to the clipboard, and with deleteAfterSerialization
		/// also empties the cells. Each item is serialized before its cell is emptied. Returns
		/// false when nothing is selected or no cell has an item.
		/// </summary>
		bool SerializeSelected(bool deleteAfterSerialization)
		{
			GridSelection selection = ((IGridAdapter)this).GetSelection();
			if (selection.Cells == null || selection.Cells.Length == 0)
			{
				return false;
			}
			var serializedCells = new SerializedReportItemCollection();
			foreach (var cell in selection.Cells)
			{
				if (cell.Designer != null)
				{
					if (cell.Designer.Component is ReportItem element)
					{
						var ser = new SerializedReportItem(element, null);
						serializedCells.Add(ser);
						if (element == SelectionService.PrimarySelection)
						{
							serializedCells.PrimarySelection = ser;
						}
						if (deleteAfterSerialization)
						{
							DeleteCellContent(cell);
						}
					}
				}
			}
			if (serializedCells.Count == 0)
			{
				return false;
			}
			Clipboard.SetDataObject(serializedCells);
			return true;
        }

		/// <summary>
		/// Returns the first range in cells that starts at this row, or null.
		/// </summary>
		ReportCellRange GetFirstRowCell(int rowIndex)
		{
			return cells.Cast<ReportCellRange>().FirstOrDefault((ReportCellRange cell) => cell.FirstRow == rowIndex);
		}

		/// <summary>
		/// Returns the first range whose columns include the index, that is FirstColumn &lt;= index
		/// &lt;= LastColumn.
		/// </summary>
		ReportCellRange GetFirstColumnCell(int columnIndex)
		{
			return cells.Cast<ReportCellRange>().FirstOrDefault((ReportCellRange cell) => cell.FirstColumn <= columnIndex && !(cell.LastColumn < columnIndex));
		}

		/// <summary>
		/// Destroys and recreates the column and row components at the range's first column and row
		/// under the same site names. They are initialized again with the same model objects, and
		/// the row keeps its section, grouping and group number. Indexes out of range are skipped.
		/// </summary>
		void ReinitializeRowAndColumn(ReportCellRange forCell)
		{
			var host = GetDesignerHost();
			if (forCell == null || host == null)
			{
				return;
			}
			if (forCell.FirstColumn >= 0)
			{
				if (forCell.FirstColumn < (tableColumns).Length)
				{
					GrapeCity.ActiveReports.PageReportModel.TableColumn column = tableColumns[forCell.FirstColumn].Column;
					string name = tableColumns[forCell.FirstColumn].Site.Name;
					host.DestroyComponent(tableColumns[forCell.FirstColumn]);
					tableColumns[forCell.FirstColumn] = host.CreateComponent(typeof(TableColumn), name) as TableColumn;
					tableColumns[forCell.FirstColumn].Initialize(ReportItem, column);
				}
			}
			if (forCell.FirstRow >= 0 && forCell.FirstRow < (tableRows).Length)
			{
				GrapeCity.ActiveReports.PageReportModel.TableRow row = tableRows[forCell.FirstRow].Row;
				int groupNumber = tableRows[forCell.FirstRow].GroupNumber;
				TableSection tableSection = tableRows[forCell.FirstRow].TableSection;
				GrapeCity.ActiveReports.PageReportModel.Grouping grouping = tableRows[forCell.FirstRow].Grouping;
				string name = tableRows[forCell.FirstRow].Site.Name;
				host.DestroyComponent(tableRows[forCell.FirstRow]);
				tableRows[forCell.FirstRow] = host.CreateComponent(typeof(TableRow), name) as TableRow;
				tableRows[forCell.FirstRow].Initialize(this, row, tableSection, grouping, groupNumber, forCell.FirstRow);
			}
		}

		/// <summary>
		/// Checks in order: an empty selection gives the table context, then a selected row or
		/// column gives its own context, otherwise a cell context. The cell context is merged when
		/// any selected range spans more than one row or column. It is a plain cell context for a
		/// text or custom report item and a container context for any other item.
		/// </summary>
		Guid IGridAdapter.GetUIContext()
		{
			var selection = ((IGridAdapter)this).GetSelection();
			if (selection.IsEmpty)
			{
				return CommandGroupIds.TableUIContext;
			}
			if (SelectionService.PrimarySelection is TableRow)
			{
				return CommandGroupIds.TableRowUIContext;
			}
			if (SelectionService.PrimarySelection is TableColumn)
			{
				return CommandGroupIds.TableColumnUIContext;
			}
			bool isMergedCell = false;
			foreach (ReportCellRange cell in selection.Cells)
			{
				if (!(cell.FirstColumn == cell.LastColumn && cell.FirstRow == cell.LastRow))
				{
					isMergedCell = true;
					break;
				}
			}
			var isReportItem = SelectionService.PrimarySelection is TextItem || SelectionService.PrimarySelection is CustomReportItem;
			if (isMergedCell)
			{
				if (isReportItem)
				{
					return CommandGroupIds.MergedTableCellUIContext;
				}
				return CommandGroupIds.MergedContainerTableCellUIContext;
			}
			if (isReportItem)
			{
				return CommandGroupIds.TableCellUIContext;
			}
			return CommandGroupIds.ContainerTableCellUIContext;
        }
	}
}
