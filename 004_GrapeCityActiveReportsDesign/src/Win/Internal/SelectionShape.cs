/*
 * Records which grid cells are selected as one list of column indexes per row, null for rows with
 * none. It is built either from a grid adapter's selection, merging cell ranges, whole rows and
 * whole columns, or as a full rows-by-columns block; ContainsCell then answers lookups.
 */
using System.Collections.Generic;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	sealed class SelectionShape
	{
		List<int>[] _selectedRows;

		SelectionShape()
		{
		}

		public static SelectionShape CreateSelectionShape(IGridAdapter gridUIAdapter)
		{
			SelectionShape selectionShape = new SelectionShape();
			selectionShape.Initialize(gridUIAdapter);
			return selectionShape;
		}

		public static SelectionShape CreateSelectionShape(int rowsCount, int columnsCount)
		{
			SelectionShape selectionShape = new SelectionShape();
			selectionShape.Initialize(rowsCount, columnsCount);
			return selectionShape;
		}

		void Initialize(IGridAdapter gridUIAdapter)
		{
			GridSelection selection = gridUIAdapter.GetSelection();
			// Sized by row count; a selected row index outside this range throws
			// IndexOutOfRangeException.
			_selectedRows = new List<int>[gridUIAdapter.RowHeights.Count];
			for (int i = 0; i < selection.Cells.Length; i++)
			{
				ReportCellRange range = selection.Cells[i];
				for (int j = range.FirstRow; j <= range.LastRow; j++)
				{
					if (_selectedRows[j] == null)
					{
						_selectedRows[j] = new List<int>();
					}
					for (int k = range.FirstColumn; k <= range.LastColumn; k++)
					{
						// The Contains check prevents duplicates where ranges, rows and columns
						// overlap.
						if (!_selectedRows[j].Contains(k))
						{
							_selectedRows[j].Add(k);
						}
					}
				}
			}
			for (int l = 0; l < selection.Rows.Length; l++)
			{
				int num = selection.Rows[l];
				if (_selectedRows[num] == null)
				{
					_selectedRows[num] = new List<int>();
				}
				// A selected row gets every column index up to the adapter's column count.
				for (int m = 0; m < gridUIAdapter.ColumnWidths.Count; m++)
				{
					if (!_selectedRows[num].Contains(m))
					{
						_selectedRows[num].Add(m);
					}
				}
			}
			for (int n = 0; n < selection.Columns.Length; n++)
			{
				int num2 = selection.Columns[n];
				// A selected column is added to every row, so this creates lists for all rows.
				for (int num3 = 0; num3 < _selectedRows.Length; num3++)
				{
					if (_selectedRows[num3] == null)
					{
						_selectedRows[num3] = new List<int>();
					}
					if (!_selectedRows[num3].Contains(num2))
					{
						_selectedRows[num3].Add(num2);
					}
				}
			}
			List<int>[] selectedRows = _selectedRows;
			for (int num4 = 0; num4 < selectedRows.Length; num4++)
			{
				List<int> list = selectedRows[num4];
				if (list != null)
				{
					// Sorted ascending, whatever order ranges, rows and columns were merged in.
					list.Sort();
				}
			}
		}

		public bool ContainsCell(int rowIndex, int columnIndex)
		{
			// Rows outside the array, or without a list, count as unselected.
			if (rowIndex < 0 || rowIndex >= _selectedRows.Length)
			{
				return false;
			}
			List<int> list = _selectedRows[rowIndex];
			if (list == null)
			{
				return false;
			}
			return list.Contains(columnIndex);
		}

		void Initialize(int rowsCount, int columnsCount)
		{
			// Negative counts skip setup and leave _selectedRows null.
			if (rowsCount >= 0)
			{
				if (columnsCount >= 0)
				{
					_selectedRows = new List<int>[rowsCount];
					List<int> list = new List<int>();
					for (int i = 0; i < columnsCount; i++)
					{
						list.Add(i);
					}
					for (int j = 0; j < _selectedRows.Length; j++)
					{
						// All rows share one list; for 2 rows and 3 columns both hold [0,1,2], so
						// ContainsCell(1,2) is true and ContainsCell(2,0) false.
						_selectedRows[j] = list;
					}
				}
			}
		}
	}
}
