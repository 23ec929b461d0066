/*
 * Holds a snapshot of a grid selection made of cells, row indexes, column indexes and optional
 * error cells. The constructor copies each collection into a new array, so later changes to the
 * source collections do not show here. The properties return those stored arrays directly. Every
 * query treats a null array as no selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal struct GridSelection
    {
        public GridSelection(
            ICollection<CellRange2> cells, ICollection<int> rows, ICollection<int> columns, ICollection<CellRange2> errorCells)
        {
            _errorCells = null;

            // If any of cells, rows or columns is null, all three stay null and errorCells is
            // ignored. This is the same state as default(GridSelection), and IsEmpty is true.
            if (cells == null || rows == null || columns == null)
            {
                _cells = null;
                _rows = null;
                _columns = null;
                return;
            }
            // The arrays are new, but the elements are the same CellRange2 values the collection
            // held.
            _cells = new CellRange2[cells.Count];
            cells.CopyTo(_cells, 0);
            _rows = new int[rows.Count];
            rows.CopyTo(_rows, 0);
            _columns = new int[columns.Count];
            columns.CopyTo(_columns, 0);

            // errorCells is optional; a null value leaves ErrorCells null while the other three
            // are set.
            if (errorCells != null)
            {
                _errorCells = new CellRange2[errorCells.Count];
                errorCells.CopyTo(_errorCells, 0);
            }
        }

        public CellRange2[] Cells
        {
            get { return _cells; }
        }

        public int[] Rows
        {
            get { return _rows; }
        }

        public int[] Columns
        {
            get { return _columns; }
        }

        public CellRange2[] ErrorCells
        {
            get { return _errorCells; }
        }

        public bool IsRowSelected(int row)
        {
            return (Rows != null) && Rows.Any(index => index == row);
        }

        public bool IsColumnSelected(int column)
        {
            return (Columns != null) && Columns.Any(index => index == column);
        }

        public bool IsCellSelected(CellRange2 cell)
        {
            // Matches by reference identity, not by value, so only an instance stored at
            // construction is reported as selected.
            return (Cells != null) && Cells.Any(c => ReferenceEquals(c, cell));
        }

        public bool IsEmpty
        {
            get
            {
                // Error cells are not considered. For example, empty cells, rows and columns with
                // two error cells still count as empty.
                return ((Cells == null || Cells.Length == 0) && (Rows == null || Rows.Length == 0) &&
                        (Columns == null || Columns.Length == 0));
            }
        }

        public bool HasSelectedRows
        {
            get { return Rows != null && Rows.Length != 0; }
        }

        public bool HasSelectedColumns
        {
            get { return Columns != null && Columns.Length != 0; }
        }

        public bool HasSelectedCells
        {
            get { return Cells != null && Cells.Length != 0; }
        }

        public bool HasErrorCells
        {
            get { return ErrorCells != null && ErrorCells.Length != 0; }
        }

        /// <summary>
        /// These fields are assigned only in the constructor.
        /// </summary>
        private readonly CellRange2[] _cells;
        private readonly int[] _rows;
        private readonly int[] _columns;

        private readonly CellRange2[] _errorCells;
    }
}
