/*
 * Turns a grid selection into a per-row list of selected column indices so any cell can be tested
 * with ContainsCell. Instances come only from the two factories. One gathers the cell ranges,
 * whole rows and whole columns of an IGridDesigner selection; the other marks every cell of a
 * block of the given rows and columns.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SelectionShape
	{
		private List<int>[] _selectedRows;

		private SelectionShape()
		{
		}

		public static SelectionShape CreateSelectionShape(IGridDesigner selection)
		{
			SelectionShape verticalBandRestrictedLocationShape = new SelectionShape();
			verticalBandRestrictedLocationShape.Initialize(selection);

			return verticalBandRestrictedLocationShape;
		}

		public static SelectionShape CreateSelectionShape(int rows, int columns)
		{
			SelectionShape push = new SelectionShape();
			push.Initialize(rows, columns);

			return push;
		}

		private void Initialize(IGridDesigner sel)
		{
			GridSelection gridSelection = sel.GetSelection();
			// One slot per grid row. Rows with nothing selected stay null, and a selected row
			// index outside this count throws IndexOutOfRangeException.
			_selectedRows = new List<int>[sel.RowHeights.Count];

			for (int i = 0; i < gridSelection.Cells.Length; i++)
			{
				CellRange2 selectedCell = gridSelection.Cells[i];

				// Ranges are inclusive. For rows 1 to 2 and columns 0 to 1, rows 1 and 2 each get
				// columns {0,1}.
				for (int row = selectedCell.FirstRow; row <= selectedCell.LastRow; row++)
				{
					if (_selectedRows[row] == null)
					{
						_selectedRows[row] = new List<int>();
					}

					for (int column = selectedCell.FirstColumn; column <= selectedCell.LastColumn; column++)
					{
						// The Contains check keeps overlapping ranges from adding the same column
						// twice.
						if (!_selectedRows[row].Contains(column))
						{
							_selectedRows[row].Add(column);
						}
					}
				}
			}

			for (int j = 0; j < gridSelection.Rows.Length; j++)
			{
				int row = gridSelection.Rows[j];
				if (_selectedRows[row] == null)
				{
					_selectedRows[row] = new List<int>();
				}

				// A whole selected row gets every column index below ColumnWidths.Count.
				for (int c = 0; c < sel.ColumnWidths.Count; c++)
				{
					if (!_selectedRows[row].Contains(c))
					{
						_selectedRows[row].Add(c);
					}
				}
			}

			for (int i = 0; i < gridSelection.Columns.Length; i++)
			{
				int column = gridSelection.Columns[i];
				// A whole selected column is added to every row, creating lists for rows that had
				// no selection.
				for (int row = 0; row < _selectedRows.Length; row++)
				{
					if (_selectedRows[row] == null)
					{
						_selectedRows[row] = new List<int>();
					}

					if (!_selectedRows[row].Contains(column))
					{
						_selectedRows[row].Add(column);
					}
				}
			}

			foreach (List<int> collection in _selectedRows)
			{
				// Each list is sorted ascending; rows left null are skipped.
				collection?.Sort();
			}
		}

		public bool ContainsCell(int row, int column)
		{
			// Rows outside the grid return false. The column is not bounds-checked, only looked
			// up.
			if (row < 0 || row >= _selectedRows.Length)
			{
				return false;
			}

			List<int> rows = _selectedRows[row];
			if (rows == null)
			{
				return false;
			}

			return rows.Contains(column);
		}

		private void Initialize(int rows, int columns)
		{
			if (rows < 0) return;
			if (columns < 0) return;

			_selectedRows = new List<int>[rows];

			List<int> c = new List<int>();
			for (int column = 0; column < columns; column++)
			{
				c.Add(column);
			}

			for (int r = 0; r < _selectedRows.Length; r++)
			{
				// Every row points at the same list, which is not changed afterwards. For 2 rows
				// and 3 columns, each row holds {0,1,2}.
				_selectedRows[r] = c;
			}
		}
	}
}
