using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid
{
	/// <summary>
	/// Builds a grid from freely placed report items by grouping them into rows by vertical
	/// position and into columns by horizontal position, allowing overlaps up to MaxOverlay.
	/// </summary>
	internal static class GridConverter
	{
		/// <summary>
		/// Allowable difference
		/// </summary>
		private static readonly Length MaxOverlay = new Length("0.1cm");

		/// <summary>
		/// Converts report items to grid cells
		/// </summary>
		/// <param name="reportItems">List of report items</param>
		/// <returns>Grid</returns>
		public static PageReportModel.Grid ConvertToGrid(IList<ReportItem> reportItems)
		{
			var comparer = new CompareLength();
			var rows = reportItems.OrderBy(f => f.Top, comparer).ToList();
			var columns = reportItems.OrderBy(g => g.Left, comparer).ToList();
			// Columns are grouped first because row grouping uses the column groups to keep two
			// items of the same column out of one row.
			var test2 = AlignReportItemsByColumns(columns);
			var test1 = AlignReportItemsByRows(rows, test2);
			// Each item lands in the cell given by the row group and column group that hold it;
			// when two items share a cell, the later one wins.
			var matrix = GetMatrix(reportItems, test1, test2);
			var grid = new PageReportModel.Grid();
			CreateRows(test1, grid);
			CreateColumns(test2, grid);
			CreateCells(matrix, grid);
			return grid;
		}
		private static void CreateRows(List<List<ReportItem>> test, PageReportModel.Grid grid)
		{
			// Row height is the smallest item height in the group, so any taller item in the row
			// spills over and is picked up later as a row span.
			foreach (var row in test.AsIndexed())
			{
				var i = row.Index;
				var height = row.Item.Min(g => g.Height);
				grid.Rows.Add(new GridRow()
				{
					Index = i,
					Height = height
				});
			}
		}
		private static void CreateColumns(List<List<ReportItem>> test, PageReportModel.Grid grid)
		{
			foreach (var column in test.AsIndexed())
			{
				int j = column.Index;
				var width = column.Item.Min(g => g.Width);
				grid.Columns.Add(new GridColumn()
				{
					Index = j,
					Width = width
				});
			}
		}
		private static void CreateCells(ReportItem[,] matrix, PageReportModel.Grid grid)
		{
			for (int i = 0; i < grid.Rows.Count; i++)
			{
				for (int j = 0; j < grid.Columns.Count; j++)
				{
					var item = matrix[i, j];
					if (item != null)
						grid.Cells.Add(new GridCell()
						{
							ReportItemName = item.Name,
							ColumnIndex = j,
							RowIndex = i,
							ColSpan = GetColSpan(matrix, i, j, grid),
							RowSpan = GetRowSpan(matrix, i, j, grid)
						});
				}
			}
		}
		/// <summary>
		/// Gets matrix report items
		/// </summary>
		private static ReportItem[,] GetMatrix(IEnumerable<ReportItem> reportItems,
			List<List<ReportItem>> rows,
			List<List<ReportItem>> columns)
		{
			var matrix = new ReportItem[rows.Count, columns.Count];

			foreach (var item in reportItems)
			{
				var i = GetIndex(rows, item);
				var j = GetIndex(columns, item);
				matrix[i, j] = item;
			}

			return matrix;
		}
		/// <summary>
		/// Finds the sequence number of the item
		/// </summary>
		/// <param name="rows">Items list</param>
		/// <param name="item">Section</param>
		/// <returns>Return sequence number of the item</returns>
		private static int GetIndex(IEnumerable<List<ReportItem>> rows, ReportItem item)
		{
			// Returns the position of the first group holding the item, or the index of the last
			// group if none holds it, never -1 for a non-empty list.
			int i = -1;

			foreach (var row in rows)
			{
				i++;
				if (row.IndexOf(item) >= 0)
					break;
			}

			return i;
		}
		/// <summary>
		/// Aligns section by row
		/// </summary>
		/// <param name="sortedRows">Sorted list of regions in the rows</param>
		/// <param name="sortedColumns">Sorted list of regions in the columns</param>
		/// <returns>Return sorted sections by row</returns>
		private static List<List<ReportItem>> AlignReportItemsByRows(List<ReportItem> sortedRows,
			List<List<ReportItem>> sortedColumns)
		{
			var result = new List<List<ReportItem>>();

			for (int i = 0; i < sortedRows.Count; i++)
			{
				var row = new List<ReportItem>();
				var item = sortedRows[i];
				row.Add(item);

				for (int j = i + 1; j < sortedRows.Count; j++)
				{
					var nextItem = sortedRows[j];
					// Only items whose top starts above this item's bottom edge can join its row.
					if (item.Top + item.Height > nextItem.Top)
					{
						// An overlap smaller than MaxOverlay means the next item really starts a
						// new row, and a real two-dimensional overlap would put both items in one
						// cell, so the row stops growing.
						if (row.Any(h => h.Top + h.Height - nextItem.Top < MaxOverlay)
							|| CheckOverlay(row, nextItem))
							break;

						var columnIndex = GetIndex(sortedColumns, nextItem);
						var rowIndex = GetIndex(sortedColumns, item);

						if (columnIndex == rowIndex)
							break;

						// Skips the absorbed item in the outer loop so it does not also start a
						// row of its own; this relies on absorbed items being the next ones in
						// sort order.
						i++;
						row.Add(nextItem);
					}
				}

				result.Add(row);
			}

			return result;
		}

		/// <summary>
		/// True when the next item overlaps some item of the row by more than MaxOverlay on both
		/// axes.
		/// </summary>
		private static bool CheckOverlay(List<ReportItem> row, ReportItem nextItem)
		{
			foreach (var item in row)
			{
				if (item.Left + MaxOverlay < nextItem.Left + nextItem.Width
					&& nextItem.Left + MaxOverlay < item.Left + item.Width
					&& item.Top + MaxOverlay < nextItem.Top + nextItem.Height
					&& nextItem.Top + MaxOverlay < item.Top + item.Height)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Aligns section by column
		/// </summary>
		/// <param name="sortedColumns">Sorted list of regions in the columns</param>
		/// <returns>Return sorted sections by column</returns>
		private static List<List<ReportItem>> AlignReportItemsByColumns(List<ReportItem> sortedColumns)
		{
			var result = new List<List<ReportItem>>();
			for (int i = 0; i < sortedColumns.Count; i++)
			{
				var column = new List<ReportItem>();
				var item = sortedColumns[i];
				column.Add(item);
				for (int j = i + 1; j < sortedColumns.Count; j++)
				{
					var nextItem = sortedColumns[j];
					if (item.Left + item.Width > nextItem.Left)
					{
						// Example: with a 0.1cm MaxOverlay, an item ending at 3.05cm and the next
						// one starting at 3.0cm overlap by only 0.05cm, so they go into separate
						// columns.
						if (column.Any(g => g.Left + g.Width - nextItem.Left < MaxOverlay))
							break;

						i++;
						column.Add(nextItem);
					}
				}

				result.Add(column);
			}

			return result;
		}
		/// <summary>
		/// Gets row span
		/// </summary>
		/// <param name="matrix">Grid matrix</param>
		/// <param name="i">Row index</param>
		/// <param name="j">Column index</param>
		/// <param name="grid">Grid</param>
		/// <returns>Row span</returns>
		private static int GetRowSpan(ReportItem[,] matrix, int i, int j, PageReportModel.Grid grid)
		{
			var item = matrix[i, j];
			var rowSpan = 1;
			var spannedHeight = grid.Rows[i].Height;

			for (int k = i + 1; k < grid.Rows.Count; k++)
			{
				var nextItem = matrix[k, j];
				var flag = false;

				if (nextItem == null)
				{
					// Growth continues only while the item is taller than the rows spanned so far and the
					// empty cell below is not blocked, meaning the nearest filled cell to its left
					// ends before this item begins.
					if (item.Height > spannedHeight && rowSpan < grid.Rows.Count)
					{
						if (j == 0)
						{
							rowSpan++;
							flag = true;
						}
						else
						{
							for (int l = j - 1; l >= 0; l--)
							{
								var newItem = matrix[k, l];
								if (newItem != null)
								{
									if (newItem.Left + newItem.Width - item.Left < MaxOverlay)
									{
										rowSpan++;
										flag = true;
									}

									break;
								}
							}
						}
					}
				}

				if (!flag)
					break;

				spannedHeight += grid.Rows[k].Height;
			}

			return rowSpan;
		}

		/// <summary>
		/// Gets col span
		/// </summary>
		/// <param name="matrix">Grid matrix</param>
		/// <param name="i">Row index</param>
		/// <param name="j">Column index</param>
		/// <param name="grid">Grid</param>
		/// <returns>Col span</returns>
		private static int GetColSpan(ReportItem[,] matrix, int i, int j, PageReportModel.Grid grid)
		{
			var item = matrix[i, j];
			var columnSpan = 1;
			var spannedWidth = grid.Columns[j].Width;
			for (int k = j + 1; k < grid.Columns.Count; k++)
			{
				var nextItem = matrix[i, k];
				var flag = false;
				if (nextItem == null)
				{
					// Same rule as the row span, applied across: the item must be wider than the
					// columns spanned so far, and the nearest filled cell above the next column must end before
					// this item starts.
					if (item.Width > spannedWidth && columnSpan < grid.Columns.Count)
					{
						if (i == 0)
						{
							columnSpan++;
							flag = true;
						}
						else
						{
							for (int l = i - 1; l >= 0; l--)
							{
								var newItem = matrix[l, k];
								if (newItem != null)
								{
									if (newItem.Top + newItem.Height - item.Top < MaxOverlay)
									{
										columnSpan++;
										flag = true;
									}

									break;
								}
							}
						}
					}
				}
				if (!flag)
					break;

				spannedWidth += grid.Columns[k].Width;
			}

			return columnSpan;
		}

		/// <summary>
		/// Compares lengths in centimeters so that items given in different units sort together.
		/// </summary>
		private class CompareLength : IComparer<Length>
		{
			public int Compare(Length x, Length y)
			{
				return x.ToCentimeters().CompareTo(y.ToCentimeters());
			}
		}
	}
}
