using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models
{
	/// <summary>
	/// Selected cells range
	/// </summary>
	internal class CellRange
	{
		/// <summary>
		/// Cell range starting column index
		/// </summary>
		public int StartColumn { get; set; }

		/// <summary>
		/// Cell range ending column index
		/// </summary>
		public int EndColumn { get; set; }

		/// <summary>
		/// Cell range starting row index
		/// </summary>
		public int StartRow { get; set; }

		/// <summary>
		/// Cell range ending row index
		/// </summary>
		public int EndRow { get; set; }

		/// <summary>
		/// Cells within cell range.
		/// </summary>
		public List<Cell> Cells { get; set; }

		/// <summary>
		/// Constructor to initialize cell range.
		/// </summary>
		/// <param name="startColumn">The starting column index.</param>
		/// <param name="endColumn">The ending column index.</param>
		/// <param name="startRow">The starting row index.</param>
		/// <param name="endRow">The ending row index.</param>
		public CellRange(int startColumn, int endColumn, int startRow, int endRow)
		{
			// Bounds are inclusive on both ends, as IsInRange compares with <= and >=.
			StartColumn = startColumn;
			EndColumn = endColumn;
			StartRow = startRow;
			EndRow = endRow;
		}

		/// <summary>
		/// Constructor to initialize cell range.
		/// </summary>
		public CellRange(List<Cell> cells)
		{
			// An empty selection gets -1 on every bound, so IsInRange(row, column) is false for
			// every non-negative index while Cells stays the empty list.
			if (!cells.Any())
			{
				StartColumn = -1;
				EndColumn = -1;
				StartRow = -1;
				EndRow = -1;
				Cells = cells;
				return;
			}

			// Start at int.MaxValue and -1 so the first cell always replaces them; any index of 0
			// or more then wins the comparisons.
			int startRow = int.MaxValue;
			int startColumn = int.MaxValue;
			int endRow = -1;
			int endColumn = -1;

			// Only each cell's start row and column are used, so spans of merged cells do not
			// widen the range.
			foreach (Cell cell in cells)
			{
				startRow = cell.Row.Index < startRow ? cell.Row.Index : startRow;
				startColumn = cell.Column.Index < startColumn ? cell.Column.Index : startColumn;
				endRow = cell.Row.Index > endRow ? cell.Row.Index : endRow;
				endColumn = cell.Column.Index > endColumn ? cell.Column.Index : endColumn;
			}

			StartColumn = startColumn;
			EndColumn = endColumn;
			StartRow = startRow;
			EndRow = endRow;
			Cells = cells;
		}

		/// <summary>
		/// Checks the cell is in cell range.
		/// </summary>
		/// <param name="row">Row index for checking.</param>
		/// <param name="column">Column index for checking.</param>
		/// <returns>True, if the cell is in cell range, otherwise, false.</returns>
		public bool IsInRange(int row, int column)
		{
			return row >= StartRow && row <= EndRow && column >= StartColumn && column <= EndColumn;
		}

		/// <summary>
		/// Both segments are inclusive. The three tests cover the first segment lying inside the
		/// second, overlapping its start, or overlapping its end. For example, 2..4 against 3..6
		/// matches the second test, and 5..8 against 3..6 matches the third. Segments that only
		/// touch, such as 1..3 and 3..5, count as intersecting.
		/// </summary>
		private static bool AreSegmentsIntersect(int start1, int end1, int start2, int end2)
		{
			if ((start1 >= start2 && end1 <= end2) || (start1 <= start2 && end1 >= start2) || (start1 <= end2 && end1 >= end2))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks whether cell merges with the cell range.
		/// </summary>
		/// <param name="cell">A cell to be checked with the range.</param>
		/// <returns>True, if the cell merges the cell range, otherwise, false.</returns>
		public bool IsInRange(Cell cell)
		{
			// The cell counts as in the range when its spanned rectangle overlaps the range on
			// both axes, not only when its start cell lies inside it.
			return AreSegmentsIntersect(StartColumn, EndColumn, cell.StartColumnIndex, cell.EndColumnIndex) &&
				AreSegmentsIntersect(StartRow, EndRow, cell.StartRowIndex, cell.EndRowIndex);
		}

		/// <summary>
		/// Checks whether cells intersect with rows.
		/// </summary>
		/// <param name="startRowIndex">The starting row index.</param>
		/// <param name="endRowIndex">The ending row index.</param>
		/// <param name="startColumnIndex">The starting column index.</param>
		/// <returns>True, if cells intersect with rows, otherwise, false.</returns>
		public bool IsIntersectRows(int startRowIndex, int endRowIndex, int startColumnIndex)
		{
			// True when either the first or last row of the range falls in the band and the range
			// starts at or after startColumnIndex. A range that covers the whole band from outside
			// is not matched.
			return (StartRow >= startRowIndex && StartRow <= endRowIndex && StartColumn >= startColumnIndex) ||
				(EndRow >= startRowIndex && EndRow <= endRowIndex && StartColumn >= startColumnIndex);
		}

		/// <summary>
		/// Checks whether cells intersect with columns.
		/// </summary>
		/// <param name="startColumnIndex">The starting column index.</param>
		/// <param name="endColumnIndex">The ending column index.</param>
		/// <param name="startRowIndex">The starting row index.</param>
		/// <returns>True, if cells intersect with columns, otherwise, false.</returns>
		public bool IsIntersectColumns(int startColumnIndex, int endColumnIndex, int startRowIndex)
		{
			return (StartColumn >= startColumnIndex && StartColumn <= endColumnIndex && StartRow >= startRowIndex) ||
								(EndColumn >= startColumnIndex && EndColumn <= endColumnIndex && StartRow >= startRowIndex);
		}

		/// <summary>
		/// Checks whether cells are subset of rows.
		/// </summary>
		/// <param name="startRowIndex">The starting row index.</param>
		/// <param name="endRowIndex">The ending row index.</param>
		/// <param name="startColumnIndex">The starting column index.</param>
		/// <returns>True, if cells are subset of rows, otherwise, false.</returns>
		public bool IsSubsetOfRows(int startRowIndex, int endRowIndex, int startColumnIndex)
		{
			// Requires both range rows to lie inside the band, and the range to start at or after
			// startColumnIndex.
			return (startRowIndex <= StartRow && StartRow <= endRowIndex) && (startRowIndex <= EndRow && EndRow <= endRowIndex) && (StartColumn >= startColumnIndex);
		}

		/// <summary>
		/// Checks whether cell are subset of columns.
		/// </summary>
		/// <param name="startColumnIndex">The starting column index.</param>
		/// <param name="endColumnIndex">The ending column index.</param>
		/// <param name="startRowIndex">The starting row index.</param>
		/// <returns>True, if cells are subset of columns, otherwise, false.</returns>
		public bool IsSubsetOfColumns(int startColumnIndex, int endColumnIndex, int startRowIndex)
		{
			return (startColumnIndex <= StartColumn && StartColumn <= endColumnIndex) && (startColumnIndex <= EndColumn && EndColumn <= endColumnIndex) && (StartRow >= startRowIndex);
		}
	}
}
