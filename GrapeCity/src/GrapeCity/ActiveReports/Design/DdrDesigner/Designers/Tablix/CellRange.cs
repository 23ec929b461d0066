/*
 * Describes a rectangular block of the tablix grid by inclusive start and end row and column
 * indices, and tests points, cells and row or column bands against it. Bounds come either straight
 * from the caller or from a list of TxCell, where they are the minimum and maximum Row.Index and
 * Column.Index over the list; the cells' spans are not read there.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal class CellRange
	{
		public int StartColumn { get; set; }

		public int EndColumn { get; set; }

		public int StartRow { get; set; }

		public int EndRow { get; set; }

		public List<TxCell> Cells { get; set; }

		public CellRange(int startColumn, int endColumn, int startRow, int endRow)
		{
			StartColumn = startColumn;
			EndColumn = endColumn;
			StartRow = startRow;
			EndRow = endRow;
		}

		/// <summary>
		/// An empty list leaves every bound at -1, so IsInRange(row, column) then matches only (-1,
		/// -1). In both branches Cells holds the list that was passed in.
		/// </summary>
		public CellRange(List<TxCell> cells)
		{
			if (cells.Any())
			{
				var startRow = int.MaxValue;
				var startColumn = int.MaxValue;
				var endRow = -1;
				var endColumn = -1;
				foreach (var cell in cells)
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
			else
			{
				StartColumn = -1;
				EndColumn = -1;
				StartRow = -1;
				EndRow = -1;
				Cells = cells;
			}
		}

		public bool IsInRange(int row, int column)
		{
			return row >= StartRow && row <= EndRow && column >= StartColumn && column <= EndColumn;
		}

		/// <summary>
		/// True when the inclusive segments overlap: a lies inside b, or a spans b's start, or a
		/// spans b's end. For a = 2..4 and b = 3..6 the second clause holds; for a = 5..6 and b =
		/// 1..4 none does.
		/// </summary>
		private static bool AreSegmentsIntersect(int a1, int a2, int b1, int b2)
		{
			return (a1 >= b1 && a2 <= b2) || (a1 <= b1 && a2 >= b1) || (a1 <= b2 && a2 >= b2);
		}

		/// <summary>
		/// Uses the cell's span, so a merged cell that starts outside the range still counts if its
		/// area reaches into it.
		/// </summary>
		public bool IsInRange(TxCell cell)
		{
			return AreSegmentsIntersect(StartColumn, EndColumn, cell.StartColumnIndex, cell.EndColumnIndex) &&
				   AreSegmentsIntersect(StartRow, EndRow, cell.StartRowIndex, cell.EndRowIndex);
		}

		/// <summary>
		/// True when StartRow or EndRow falls in the band row..next and the range does not start
		/// left of column. For example, a range of rows 3..5 with StartColumn 1, checked against
		/// band 4..6 and column 0, matches through EndRow 5.
		/// </summary>
		public bool IsIntersectRows(int row, int next, int column)
		{
			return StartRow >= row && StartRow <= next && StartColumn >= column ||
				   EndRow >= row && EndRow <= next && StartColumn >= column;
		}

		public bool IsIntersectColumns(int column, int next, int row)
		{
			return StartColumn >= column && StartColumn <= next && StartRow >= row ||
				   EndColumn >= column && EndColumn <= next && StartRow >= row;
		}

		/// <summary>
		/// Both row bounds must lie within previous..next, whereas IsIntersectRows needs only one
		/// of them.
		/// </summary>
		public bool IsSubsetOfRows(int previous, int next, int column)
		{
			return previous <= StartRow && StartRow <= next && previous <= EndRow && EndRow <= next &&
				   StartColumn >= column;
		}

		public bool IsSubsetOfColumns(int previous, int next, int row)
		{
			return previous <= StartColumn && StartColumn <= next && previous <= EndColumn && EndColumn <= next &&
				   StartRow >= row;
		}
	}
}
