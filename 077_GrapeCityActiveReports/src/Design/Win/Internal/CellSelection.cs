using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Provides information about the current selection 
	/// in a visual report item or report item collection designer.
	/// </summary>
	internal struct CellSelection
	{
		private readonly CellRegion[] _cells;
		private readonly int[] _rows;
		private readonly int[] _columns;
		private readonly CellRegion[] _errorCells;
		
		/// <summary>
		/// Creates and initializes a new selection state structure from the specified collections.
		/// </summary>
		public CellSelection(
			ICollection<CellRegion> cells, ICollection<int> rows, ICollection<int> columns, ICollection<CellRegion> errorCells)
		{
			// Error cells stay null unless all three main collections are given.
			_errorCells = null;
			// If any of cells, rows or columns is null, all three are left null, even when the
			// others were supplied.
			if (cells == null || rows == null || columns == null)
			{
				_cells = null;
				_rows = null; 
				_columns = null;
			}
			else
			{
				// The inputs are copied into new arrays, so later changes to the caller's
				// collections do not change this selection. The arrays themselves are still
				// returned directly and can be changed through the properties.
				_cells = new CellRegion[cells.Count];
				cells.CopyTo(_cells, 0);
				_rows = new int[rows.Count];
				rows.CopyTo(_rows, 0);
				_columns = new int[columns.Count];
				columns.CopyTo(_columns, 0);
				if (errorCells!=null)
				{
					_errorCells = new CellRegion[errorCells.Count]; 
					errorCells.CopyTo(_errorCells, 0);
				}
			}
		}

		/// <summary>
		/// Gets an array of the selected cells in a report item collection.
		/// </summary>
		public CellRegion[] Cells { get { return _cells; } }

		/// <summary>
		/// Gets an array of the indices of the selected rows in a report item collection.
		/// </summary>
		public int[] Rows { get { return _rows; } }

		/// <summary>
		/// Gets an array of the indices of the selected columns in a report item collection.
		/// </summary>
		public int[] Columns { get { return _columns; } }

		/// <summary>
		/// Gets an array of the error cells in a report item collection (if there are error cells in the collection).
		/// </summary>
		public CellRegion[] ErrorCells { get { return _errorCells; } }

		/// <summary>
		/// Checks if the specified row with the given index is selected.
		/// </summary>
		/// <returns><langref name="true"/> if the row is selected, 
		/// otherwise - <langref name="false"/>.</returns>
		public bool IsRowSelected(int index)
		{
			// A linear scan. Null and empty both mean no row is selected, and a repeated index is
			// harmless.
			return (Rows != null && Rows.Any(row => row == index));
		}

		/// <summary>
		/// Checks if the specified column with the given index is selected.
		/// </summary>
		/// <returns><langref name="true"/> if the column is selected, 
		/// otherwise - <langref name="false"/>.</returns>
		public bool IsColumnSelected(int index)
		{
			return (Columns != null && Columns.Any(column => column == index));
		}

		/// <summary>
		/// Checks if the specified cell in a report item collection is selected.
		/// </summary>
		/// <returns><langref name="true"/> if the cell is selected, 
		/// otherwise - <langref name="false"/>.</returns>
		public bool IsCellSelected(CellRegion cell)
		{
			// Matches by reference, so an equal but separate CellRegion instance is not treated as
			// selected.
			return (Cells != null && Cells.Any(selected => object.ReferenceEquals(selected, cell)));
		}

		/// <summary>
		/// Gets a value indicating whether the selection is empty,
		/// meaning there are no selected cells, rows or columns.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// A default instance, or one built with a null argument, counts as empty. Error
				// cells are ignored here.
				return (Cells == null || Cells.Length == 0) 
					&& (Rows == null || Rows.Length == 0)
					&& (Columns == null || Columns.Length == 0);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the selection contains selected rows.
		/// </summary>
		public bool HasSelectedRows { get { return (Rows != null && Rows.Length != 0); } }

		/// <summary>
		/// Gets a value indicating whether the selection contains selected columns.
		/// </summary>
		public bool HasSelectedColumns { get { return (Columns != null && Columns.Length != 0); } }

		/// <summary>
		/// Gets a value indicating whether the selection contains selected cells.
		/// </summary>
		public bool HasSelectedCells { get { return (Cells != null && Cells.Length != 0); } }
		/// <summary>
		/// Gets a value indicating whether the selection contains error cells.
		/// </summary>
		public bool HasErrorCells { get { return (ErrorCells != null && ErrorCells.Length != 0); } }
	}
}
