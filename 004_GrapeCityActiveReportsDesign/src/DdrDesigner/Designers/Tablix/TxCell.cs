/*
 * Holds plain position data for a tablix grid. TxColumn and the row type give indices and sizes,
 * TxCell places a cell at a column and row with spans and links it to its designer objects, and
 * CellRange describes a rectangle of row and column indices. Cell end indices are derived from the
 * start index plus the span. CellRange answers whether a point, a cell, or a band of rows or
 * columns touches or lies within it.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    internal class TxCell
    {
        private readonly IDesignerHost _designerHost;
        public TxColumn? Column { get; set; }

        public TxRow? Row { get; set; }

        /// <summary>
        /// Width and Height come from the owning column and row; reading them while Column or Row
        /// is null throws.
        /// </summary>
        public Length Width => Column!.Width;

        public Length Height => Row!.Height;

        public int ColSpan { get; set; }

        public int RowSpan { get; set; }

        public int StartColumnIndex => Column!.Index;

        public int StartRowIndex => Row!.Index;

        /// <summary>
        /// Inclusive end index: a cell in column 2 with ColSpan 3 ends at column 4. The row end is
        /// computed the same way from RowSpan.
        /// </summary>
        public int EndColumnIndex => Column!.Index + ColSpan - 1;

        public int EndRowIndex => Row!.Index + RowSpan - 1;

        public Areas Area { get; set; }

        public TxMemberDesigner? Member { get; set; }
        public TxBodyCellDesigner? BodyCell { get; set; }

        public TxCornerCellDesigner? CornerCell { get; set; }

        /// <summary>
        /// The host is asked for a designer only when the report item has a Site; an unsited item,
        /// or missing contents, yields null.
        /// </summary>
        public ReportItemDesigner? ReportItemDesigner => Contents?.ReportItem?.Site != null
            ? _designerHost.GetDesigner(Contents.ReportItem) as ReportItemDesigner
            : null;

        public ReportItem? ReportItem => Contents?.ReportItem;

        public CellContents? Contents { get; set; }

        public TxCell(TxColumn column, TxRow row, IDesignerHost designerHost)
        {
            Column = column;
            Row = row;
            _designerHost = designerHost;
        }
    }

    internal class CellRange
    {
        public int StartColumn { get; set; }

        public int EndColumn { get; set; }

        public int StartRow { get; set; }

        public int EndRow { get; set; }

        public List<TxCell>? Cells { get; set; }

        public CellRange(int startColumn, int endColumn, int startRow, int endRow)
        {
            StartColumn = startColumn;
            EndColumn = endColumn;
            StartRow = startRow;
            EndRow = endRow;
        }

        /// <summary>
        /// Builds the bounding rectangle from the start row and start column of each cell; spans
        /// are not added. Cells at (row 1, column 3) and (row 2, column 1) give rows 1 to 2 and
        /// columns 1 to 3, even if the first cell spans further.
        /// </summary>
        public CellRange(List<TxCell> cells)
        {
            if (cells.Any())
            {
                int startRow = int.MaxValue,
                    startColumn = int.MaxValue,
                    endRow = -1,
                    endColumn = -1;

                foreach (TxCell c in cells)
                {
                    startRow = c.Row!.Index < startRow ? c.Row.Index : startRow;
                    startColumn = c.Column!.Index < startColumn ? c.Column.Index : startColumn;
                    endRow = c.Row!.Index > endRow ? c.Row.Index : endRow;
                    endColumn = c.Column!.Index > endColumn ? c.Column.Index : endColumn;
                }

                StartColumn = startColumn;
                EndColumn = endColumn;
                StartRow = startRow;
                EndRow = endRow;
            }
            else
            {
                // An empty list gives -1 on every bound, so IsInRange(row, col) is false for any
                // non-negative row or column.
                StartColumn = -1;
                EndColumn = -1;
                StartRow = -1;
                EndRow = -1;
            }

            Cells = cells;
        }

        public bool IsInRange(int row, int col)
        {
            return row >= StartRow && row <= EndRow && col >= StartColumn && col <= EndColumn;
        }

        /// <summary>
        /// True when the closed segments [a1,b1] and [a2,b2] overlap: the first lies inside the
        /// second, or covers a2, or covers b2. For 2..5 against 4..7 the second check holds; for
        /// 3..3 against 1..6 the first does.
        /// </summary>
        private static bool AreSegmentsIntersect(int a1, int b1, int a2, int b2)
        {
            if (a1 >= a2 && b1 <= b2)
            {
                return true;
            }

            if (a1 <= a2 && b1 >= a2)
            {
                return true;
            }

            if (a1 <= b2 && b1 >= b2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the cell's spanned extent, so a cell that starts outside the range still counts if
        /// its span reaches into it.
        /// </summary>
        public bool IsInRange(TxCell cell)
        {
            return AreSegmentsIntersect(StartColumn, EndColumn,
                       cell.StartColumnIndex, cell.EndColumnIndex)
                   && AreSegmentsIntersect(StartRow, EndRow,
                       cell.StartRowIndex, cell.EndRowIndex);
        }

        /// <summary>
        /// True when the range's first or last row falls within start..end and its first column is
        /// at least level. For example, rows 3..6 against start 5 and end 8 match through EndRow 6
        /// when StartColumn &gt;= level.
        /// </summary>
        public bool IsIntersectRows(int start, int end, int level)
        {
            return
                (StartRow >= start && StartRow <= end && StartColumn >= level) ||
                (EndRow >= start && EndRow <= end && StartColumn >= level);
        }

        /// <summary>
        /// Column counterpart of IsIntersectRows, with level compared against StartRow instead.
        /// </summary>
        public bool IsIntersectColumns(int start, int end, int level)
        {
            return
                (StartColumn >= start && StartColumn <= end && StartRow >= level) ||
                (EndColumn >= start && EndColumn <= end && StartRow >= level);
        }

        /// <summary>
        /// Stricter than IsIntersectRows: both StartRow and EndRow must lie within start..end.
        /// </summary>
        public bool IsSubsetOfRows(int start, int end, int level)
        {
            return start <= StartRow && StartRow <= end &&
                            start <= EndRow && EndRow <= end && StartColumn >= level;
        }

        public bool IsSubsetOfColumns(int start, int end, int level)
        {
            return start <= StartColumn && StartColumn <= end &&
                   start <= EndColumn && EndColumn <= end && StartRow >= level;
        }
    }

    /// <summary>
    /// One grid column: its position Index, its Width, and an optional Hidden expression.
    /// </summary>
    internal class TxColumn
    {
        public int Index { get; set; }

        public Length Width { get; set; }

        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo? Hidden { get; set; }
    }
}
