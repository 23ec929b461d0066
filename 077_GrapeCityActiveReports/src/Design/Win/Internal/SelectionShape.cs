/*
 * Flattens a grid designer's selection into a per-row table of selected column indices so
 * ContainsCell can answer membership. The model form takes the union of selected cell ranges,
 * whole rows and whole columns, dropping duplicates and sorting each row's list. Rows with nothing
 * selected stay null. The count form marks every cell of a rowCount by columnCount grid.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SelectionShape
	{
		public static SelectionShape CreateSelectionShape( IGridDesigner model )
		{
			var shape = new SelectionShape();
			shape.Initialize( model );
			return shape;
		}

		/// <summary>
		/// Indexed by row; each entry is null or a list of distinct column indices.
		/// </summary>
		private List<int>[] _selectedRows;

		private void Initialize( IGridDesigner model )
		{
			var s = model.GetSelection();
			// Row indices in the selection must be below RowHeights.Count, or the array indexing
			// throws.
			_selectedRows = new List<int>[model.RowHeights.Count];

			for( int i = 0; i < s.Cells.Length; i++ )
			{
				var cell = s.Cells[i];
				for( int row = cell.FirstRow; row <= cell.LastRow; row++ )
				{
					if( _selectedRows[row] == null )
						_selectedRows[row] = new List<int>();

					for( int column = cell.FirstColumn; column <= cell.LastColumn; column++ )
					{
						if( !_selectedRows[row].Contains( column ) )
							_selectedRows[row].Add( column );
					}
				}
			}

			for( int i = 0; i < s.Rows.Length; i++ )
			{
				var rIdx = s.Rows[i];
				if( _selectedRows[rIdx] == null )
					_selectedRows[rIdx] = new List<int>();

				for( int column = 0; column < model.ColumnWidths.Count; column++ )
				{
					if( !_selectedRows[rIdx].Contains( column ) )
						_selectedRows[rIdx].Add( column );
				}
			}

			// A selected column adds its index to every row, creating lists for rows that had
			// none.
			for( int i = 0; i < s.Columns.Length; i++ )
			{
				var columnIdx = s.Columns[i];
				for( var row = 0; row < _selectedRows.Length; row++ )
				{
					if( _selectedRows[row] == null )
						_selectedRows[row] = new List<int>();

					if( !_selectedRows[row].Contains( columnIdx ) )
						_selectedRows[row].Add( columnIdx );
				}
			}

			// Example with 3 rows and 4 columns: cell range rows 0–1, columns 1–2, plus row 2 and
			// column 0 gives rows 0 and 1 {0,1,2} and row 2 {0,1,2,3}.
			foreach (var i in _selectedRows)
			{
				i?.Sort();
			}
		}

		public bool ContainsCell( int row, int column )
		{
			// Out-of-range rows return false instead of throwing.
			if( row < 0 || row >= _selectedRows.Length )
				return false;

			var indexesLst = _selectedRows[row];

			return indexesLst != null && indexesLst.Contains( column );
		}

		private SelectionShape()
		{

		}

		private void Initialize( int rowCount, int columnCount )
		{
			// Negative counts return without allocating the table.
			if( rowCount < 0 ) { return; }
			if( columnCount < 0 ) { return; }
			_selectedRows = new List<int>[rowCount];
			var indexesList = new List<int>();

			for( int column = 0; column < columnCount; column++ )
				indexesList.Add( column );

			// Every row refers to the same list object, which holds 0 to columnCount - 1.
			for( int row = 0; row < _selectedRows.Length; row++ )
				this._selectedRows[row] = indexesList;
		}

		public static SelectionShape CreateSelectionShape( int rowCount, int columnCount )
		{
			var shape = new SelectionShape();
			shape.Initialize( rowCount, columnCount );
			return shape;
		}
	}
}
