using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    /// <summary>
    /// Represents a range of cells.
    /// </summary>
    internal class CellRange
    {
        /// <summary>
        /// Gets or sets the start column.
        /// </summary>
        public int StartColumn { get; set; }

        /// <summary>
        /// Gets or sets the end column.
        /// </summary>
        public int EndColumn { get; set; }

        /// <summary>
        /// Gets or sets the start row.
        /// </summary>
        public int StartRow { get; set; }

        /// <summary>
        /// Gets or sets the end row.
        /// </summary>
        public int EndRow { get; set; }

        /// <summary>
        /// Gets the list of the cells.
        /// </summary>
        public List<CellRange2> Cells { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CellRange" /> class.
        /// </summary>
        public CellRange(int a, int b, int c, int d)
        {
            StartColumn = a;
            EndColumn = b;
            StartRow = c;
            EndRow = d;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CellRange" /> class.
        /// </summary>
        public CellRange(List<CellRange2> cells)
        {
            // An empty list gives -1 for every bound and keeps the empty list as Cells, so callers
            // can spot the empty range.
            if (!cells.Any())
            {
                StartColumn = -1;
                EndColumn = -1;
                StartRow = -1;
                EndRow = -1;
                Cells = cells;
                return;
            }

            // The bounds start at extremes so the first cell always replaces them; the result is
            // the bounding box of all cells, spans included.
            int sr = Int32.MaxValue;
            int sc = Int32.MaxValue;
            int er = -1;
            int ec = -1;

            foreach (CellRange2 c in cells)
            {
                sr = c.FirstRow < sr ? c.FirstRow : sr;
                sc = c.FirstColumn < sc ? c.FirstColumn : sc;
                er = c.LastRow > er ? c.LastRow : er;
                ec = c.LastColumn > ec ? c.LastColumn : ec;
            }

            StartColumn = sc;
            EndColumn = ec;
            StartRow = sr;
            EndRow = er;
            Cells = cells;
        }

        /// <summary>
        /// Checks if the range has valid shape.
        /// </summary>
        public bool CheckShape()
        {
            // Cells are expected to lie inside the range bounds; a cell outside them would index
            // past the matrix.
            int columnStart = StartColumn;
            int rowStart = StartRow;
            int columnCount = EndColumn - StartColumn;

            // The matrix has one slot per grid position, for example rows 2..4 and columns 1..2
            // give a 3 by 2 matrix.
            bool[,] cellMatrix = new bool[EndRow - StartRow + 1, columnCount + 1];

            foreach (CellRange2 cell in Cells)
            {
                int leftColumn = cell.FirstColumn - columnStart;
                int topRow = cell.FirstRow - rowStart;

                int rowSpan = cell.LastRow - cell.FirstRow + 1;
                int colSpan = cell.LastColumn - cell.FirstColumn + 1;

                for (int i = 0; i < rowSpan; i++)
                {
                    for (int j = 0; j < colSpan; j++)
                    {
                        // Overlapping cells just mark a slot twice, so duplicates do not fail the
                        // check; only uncovered slots do.
                        cellMatrix[topRow + i, leftColumn + j] = true;
                    }
                }
            }

            var array = cellMatrix;

            foreach (var filled in array)
            {
                // Any slot left unmarked is a gap, so the selection is not a full rectangle.
                if (!filled)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
