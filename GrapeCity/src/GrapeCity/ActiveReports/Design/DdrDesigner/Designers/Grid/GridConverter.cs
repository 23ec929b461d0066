/*
 * Rebuilds a set of freely positioned report items as a DAL.Grid. The items are sorted by Left and
 * grouped into columns, then sorted by Top and grouped into rows. Row grouping looks up each
 * item's column, so columns must be built first. Each item is placed in a row-by-column matrix at
 * the indexes of its row group and column group. Rows and columns are then sized from their
 * smallest member, and one GridCell is emitted per occupied matrix slot, with spans computed from
 * the matrix and the sizes already added to the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DAL = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid
{
    internal static class GridConverter
    {
        /// <summary>
        /// Tolerance for every edge comparison here: two edges closer than 0.1cm count as touching,
        /// not overlapping.
        /// </summary>
        private static readonly DAL.Length MaxOverlay = new DAL.Length("0.1cm");

        /// <summary>
        /// Orders lengths by their centimeter value, so lengths given in different units still sort
        /// correctly.
        /// </summary>
        private class CompareLength : IComparer<DAL.Length>
        {
            public int Compare(DAL.Length x, DAL.Length y)
            {
                return x.ToCentimeters().CompareTo(y.ToCentimeters());
            }
        }

        public static DAL.Grid ConvertToGrid(IList<DAL.ReportItem> sourceList)
        {
            var compare = new CompareLength();
            var rowList = sourceList.OrderBy(item => item.Top, compare).ToList();

            // Columns are built before rows because AlignReportItemsByRows refuses to merge two
            // items that fall in the same column.
            var columnList = AlignReportItemsByColumns(sourceList.OrderBy(item => item.Left, compare).ToList());
            var rows = AlignReportItemsByRows(rowList, columnList);
            var matrix = GetMatrix(sourceList, rows, columnList);

            var grid = new DAL.Grid();

            CreateRows(rows, grid);
            CreateColumns(columnList, grid);
            CreateCells(matrix, grid);

            return grid;
        }

        private static void CreateRows(List<List<DAL.ReportItem>> rowList, DAL.Grid grid)
        {
            foreach (var row in rowList.AsIndexed())
            {
                // A row is as tall as its shortest member. For example, items 1cm and 2cm high in
                // one row give a 1cm row.
                var height = row.Item.Min(item => item.Height);
                grid.Rows.Add(new DAL.GridRow
                {
                    Index = row.Index,
                    Height = height
                });
            }
        }

        private static void CreateColumns(List<List<DAL.ReportItem>> columnsList, DAL.Grid grid)
        {
            foreach (var column in columnsList.AsIndexed())
            {
                var width = column.Item.Min(item => item.Width);
                grid.Columns.Add(new DAL.GridColumn
                {
                    Index = column.Index,
                    Width = width
                });
            }
        }

        /// <summary>
        /// Walks the matrix row by row. The spans read grid.Rows and grid.Columns heights and
        /// widths, so CreateRows and CreateColumns must run first.
        /// </summary>
        private static void CreateCells(DAL.ReportItem[,] matrix, DAL.Grid grid)
        {
            for (var rowIndex = 0; rowIndex < grid.Rows.Count; rowIndex++)
            {
                for (var columnIndex = 0; columnIndex < grid.Columns.Count; columnIndex++)
                {
                    var reportItem = matrix[rowIndex, columnIndex];
                    if (reportItem != null)
                    {
                        grid.Cells.Add(new DAL.GridCell
                        {
                            ReportItemName = reportItem.Name,
                            ColumnIndex = columnIndex,
                            RowIndex = rowIndex,
                            ColSpan = GetColSpan(matrix, rowIndex, columnIndex, grid),
                            RowSpan = GetRowSpan(matrix, rowIndex, columnIndex, grid)
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The matrix is rows.Count by columnsList.Count. If two items resolve to the same slot,
        /// the one later in sourceList replaces the earlier.
        /// </summary>
        private static DAL.ReportItem[,] GetMatrix(IEnumerable<DAL.ReportItem> sourceList, List<List<DAL.ReportItem>> rows, List<List<DAL.ReportItem>> columnsList)
        {
            var matrix = new DAL.ReportItem[rows.Count, columnsList.Count];
            foreach (var reportItem in sourceList)
            {
                var index = GetIndex(rows, reportItem);
                var subIndex = GetIndex(columnsList, reportItem);
                matrix[index, subIndex] = reportItem;
            }

            return matrix;
        }

        /// <summary>
        /// Returns the position of the first group containing the item. If no group contains it,
        /// the result is the last position, or -1 for an empty list.
        /// </summary>
        private static int GetIndex(IEnumerable<List<DAL.ReportItem>> list, DAL.ReportItem item)
        {
            var index = -1;
            foreach (var sortedByTopItems in list)
            {
                index++;
                if (sortedByTopItems.IndexOf(item) >= 0) break;
            }

            return index;
        }

        /// <summary>
        /// Starting from each unclaimed item in Top order, later items join its row if they begin
        /// above its bottom edge. Scanning stops at the first candidate that any row member
        /// overlaps by less than MaxOverlay, that really intersects a row member, or that shares
        /// the seed's column.
        /// </summary>
        private static List<List<DAL.ReportItem>> AlignReportItemsByRows(
            List<DAL.ReportItem> sortedByTopList,
            List<List<DAL.ReportItem>> sortedByColumnsList)
        {
            var reportItemsInRows = new List<List<DAL.ReportItem>>();

            for (var i = 0; i < sortedByTopList.Count; i++)
            {
                var row = new List<DAL.ReportItem>();
                var item = sortedByTopList[i];
                row.Add(item);

                for (var j = i + 1; j < sortedByTopList.Count; j++)
                {
                    var nextItem = sortedByTopList[j];
                    if (item.Top + item.Height > nextItem.Top)
                    {
                        //Condition for merging: overlap with the element is considered insignificant.
                        if (row.Any(rowItem => rowItem.Top + rowItem.Height - nextItem.Top < MaxOverlay))
                            break;

                        if (CheckOverlay(row, nextItem)) break;

                        var nextRow = GetIndex(sortedByColumnsList, nextItem);
                        var currentRow = GetIndex(sortedByColumnsList, item);

                        // Items stacked in one column must stay on separate rows, or they would
                        // collide in the same matrix slot.
                        if (nextRow == currentRow) break;

                        // Advancing i stops the outer loop from starting a new row with an item
                        // already placed in this one.
                        i++;
                        row.Add(nextItem);
                    }
                }

                reportItemsInRows.Add(row);
            }

            return reportItemsInRows;
        }

        /// <summary>
        /// Returns true only when some row member and the item overlap by more than MaxOverlay both
        /// horizontally and vertically, meaning they occupy the same area.
        /// </summary>
        private static bool CheckOverlay(List<DAL.ReportItem> row, DAL.ReportItem item)
        {
            foreach (var nextItem in row)
            {
                // check left overlay
                if(!(nextItem.Left + MaxOverlay < item.Left + item.Width)) continue;
                if(!(item.Left + MaxOverlay < nextItem.Left + nextItem.Width)) continue;
                // check top overlay
                if(!(nextItem.Top + MaxOverlay < item.Top + item.Height)) continue;
                if(!(item.Top + MaxOverlay < nextItem.Top + nextItem.Height)) continue;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Same grouping as for rows, but along the horizontal axis. For example, with a seed at
        /// Left 0 and Width 2cm, a next item at Left 1cm overlaps by 1cm and joins the column. One
        /// at Left 1.95cm overlaps by only 0.05cm, so scanning stops and that item seeds its own
        /// column.
        /// </summary>
        private static List<List<DAL.ReportItem>> AlignReportItemsByColumns(List<DAL.ReportItem> items)
        {
            var columns = new List<List<DAL.ReportItem>>();

            for (var i = 0; i < items.Count; i++)
            {
                var column = new List<DAL.ReportItem>();
                var item = items[i];
                column.Add(item);
                for (var j = i + 1; j < items.Count; j++)
                {
                    var nextItem = items[j];
                    if (item.Left + item.Width > nextItem.Left)
                    {
                        //Condition for merging: overlap with the element is considered insignificant.
                        if (column.Any(columnItem => columnItem.Left + columnItem.Width - nextItem.Left < MaxOverlay))
                            break;

                        i++;
                        column.Add(nextItem);
                    }
                }

                columns.Add(column);
            }

            return columns;
        }

        /// <summary>
        /// Extends the span down while the cell below is empty and the item is taller than the rows
        /// spanned so far. For columns other than the first, it also needs the nearest filled cell to
        /// the left in that row to end within MaxOverlay of the item's Left edge.
        /// </summary>
        private static int GetRowSpan(DAL.ReportItem[,] matrix, int rowIndex, int columnIndex, DAL.Grid grid)
        {
            var item = matrix[rowIndex, columnIndex];
            var rowSpan = 1;
            // Tracks the summed height of the rows covered so far. This is compared with the
            // item's own height to decide whether one more row is still needed.
            var spannedHeight = grid.Rows[rowIndex].Height;
            for (var i = rowIndex + 1; i < grid.Rows.Count; i++)
            {
                var nextItem = matrix[i, columnIndex];
                var ok = false;
                // Stops at an occupied cell, once the covered rows are already as tall as the
                // item, or when the span reaches the row count.
                if (nextItem != null || !(item.Height > spannedHeight) || rowSpan >= grid.Rows.Count) break;
                if (columnIndex == 0)
                {
                    rowSpan++;
                    ok = true;
                }
                else
                {
                    for (var j = columnIndex - 1; j >= 0; j--)
                    {
                        var left = matrix[i, j];
                        if (left == null) continue;
                        // Only the nearest filled cell to the left is checked. For example, if it
                        // ends at 3cm and the item starts at 2.95cm, 0.05cm is under MaxOverlay
                        // and the span grows. If no filled cell exists to the left, ok stays false
                        // and the span stops.
                        if (!(left.Left + left.Width - item.Left < MaxOverlay)) break;
                        rowSpan++;
                        ok = true;
                        break;
                    }
                }

                if (!ok) break;
                spannedHeight += grid.Rows[i].Height;
            }

            return rowSpan;
        }

        /// <summary>
        /// The horizontal counterpart of GetRowSpan. It extends right while the next cell is empty
        /// and the item is wider than the columns spanned so far. Below the first row, it also needs the nearest
        /// filled cell above in that column to end within MaxOverlay of the item's Top.
        /// </summary>
        private static int GetColSpan(DAL.ReportItem[,] matrix, int rowIndex, int columnIndex, DAL.Grid grid)
        {
            var item = matrix[rowIndex, columnIndex];
            var colSpan = 1;
            var spannedWidth = grid.Columns[columnIndex].Width;
            for (var j = columnIndex + 1; j < grid.Columns.Count; j++)
            {
                var nextItem = matrix[rowIndex, j];
                var ok = false;
                // Mirrors the row case: stop at an occupied cell, once the covered width reaches
                // the item's width, or at the column count.
                if (nextItem != null || !(item.Width > spannedWidth) || colSpan >= grid.Columns.Count)
                    break;
                if (rowIndex == 0)
                {
                    colSpan++;
                    ok = true;
                }
                else
                {
                    for (var i = rowIndex - 1; i >= 0; i--)
                    {
                        var up = matrix[i, j];
                        if (up == null) continue;
                        // The nearest filled cell above must end less than MaxOverlay below the
                        // item's Top. Otherwise, or with no filled cell above, the span stops.
                        if (!(up.Top + up.Height - item.Top < MaxOverlay)) break;
                        colSpan++;
                        ok = true;
                        break;
                    }
                }

                if (!ok) break;
                spannedWidth += grid.Columns[j].Width;
            }

            return colSpan;
        }

    }
}
