/*
 * Describes a rectangular block of grid cells by its first and last row and column. The bounds are
 * either given directly or computed as the bounding box of a list of cell regions. CheckShape then
 * tests whether the regions fill that box without gaps. It needs Cells to be set and every cell to
 * lie inside the bounds, which the list constructor ensures because it derives the bounds from the
 * same list.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    internal class CellRange
    {
        public int StartColumn { get; set; }

        public int EndColumn { get; set; }

        public int StartRow { get; set; }

        public int EndRow { get; set; }

        public List<CellRegion> Cells { get; set; }

        /// <summary>
        /// Sets only the bounds and leaves Cells unset, so Cells must be assigned before CheckShape
        /// is called.
        /// </summary>
        public CellRange(int a, int b, int c, int d)
        {
            StartColumn = a;
            EndColumn = b;
            StartRow = c;
            EndRow = d;
        }

        public CellRange(List<CellRegion> a)
        {
            if (!a.Any())
            {
                StartColumn = -1;
                EndColumn = -1;
                StartRow = -1;
                EndRow = -1;
                Cells = a;
                return;
            }

            // Minimums start at int.MaxValue and maximums at -1 so the first cell always replaces
            // them. For example, cells on rows 2..3 and 1..1 give StartRow 1 and EndRow 3.
            var firstRow = int.MaxValue;
            var firstColumn = int.MaxValue;
            var lastRow = -1;
            var lastCol = -1;

            foreach (var cell in a)
            {
                firstRow = cell.FirstRow < firstRow ? cell.FirstRow : firstRow;
                firstColumn = cell.FirstColumn < firstColumn ? cell.FirstColumn : firstColumn;
                lastRow = cell.LastRow > lastRow ? cell.LastRow : lastRow;
                lastCol = cell.LastColumn > lastCol ? cell.LastColumn : lastCol;
            }

            StartColumn = firstColumn;
            EndColumn = lastCol;
            StartRow = firstRow;
            EndRow = lastRow;
            Cells = a;
        }

        /// <summary>
        /// Returns true only when the union of the cells covers every slot of the box. Overlapping
        /// cells are not detected, so only gaps make it false. For an empty list the bounds are all
        /// -1, which gives a 1 by 1 grid that is never marked, so the result is false.
        /// </summary>
        public bool CheckShape()
        {
            int anchorCol = this.StartColumn;
            int anchorRow = this.StartRow;
            int width = this.EndColumn - this.StartColumn;

            // The grid is indexed [row, column] relative to the start corner, so rows 1..3 and
            // columns 0..1 give a 3 by 2 array.
            var used = new bool[this.EndRow - this.StartRow + 1, width + 1];
            foreach (var cell in Cells)
            {
                var x = cell.FirstColumn - anchorCol;
                var y = cell.FirstRow - anchorRow;
                var h = cell.LastRow - cell.FirstRow + 1;
                var w = cell.LastColumn - cell.FirstColumn + 1;

                for (int i = 0; i < h; i++)
                {
                    for (int j = 0; j < w; j++)
                    {
                        used[y + i, x + j] = true;
                    }
                }
            }

            var flag = true;
            foreach (var u in used)
            {
                flag = flag && u;
            }

            return flag;
        }
    }
}
