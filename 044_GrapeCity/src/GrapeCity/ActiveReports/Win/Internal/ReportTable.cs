/*
 * Lays out and draws a table of rows and cells along one of two paths chosen at construction: an
 * HTML-style path and an RTF-style path. For RTF tables, span computation first resets all spans.
 * DoRowSpans then turns recorded vertical merges into row spans and marks each covered cell with
 * RowSpan -1. Only after that does DoColSpans map each cell's right edge onto a sorted list of all
 * edges to get column spans, skipping and hiding the marked cells. Padding, spacing and borders
 * flow from the table attributes, or from a template row, down to the cells, while
 * SetWidthAndLocation places the table and converts cell widths into absolute values. Render hands
 * drawing to an optional TableRender handler, or else draws the visible rows and the table's
 * border lines itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Core.Drawing.Gdi;
using GrapeCity.ActiveReports.Core.Utility;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Win.Internal
{
    /// <summary>
    /// Rows, LayoutRows, Columns, Attributes, Bounds, Location and BorderLines, used throughout,
    /// come from BaseTable, which the constructor initialises with DeviceInfo.Default.
    /// </summary>
    internal class ReportTable : BaseTable, ICloneable
    {
        /// <summary>
        /// Fixed at construction and copied by Clone; it picks the branch taken in
        /// SetWidthAndLocation, ComputePadding, UpdateRowsForHTMLTables, UpdateBordersForCell and
        /// ComputeRowColSpans.
        /// </summary>
        private readonly bool m_isHtmlTable;
        /// <summary>
        /// Left and right widths are added around the content when centering or right-aligning HTML
        /// tables, and subtracted from the final RTF table width.
        /// </summary>
        private RowBorderWidth m_BorderWidth;
        /// <summary>
        /// Start position reported by PrintCpAndEndP together with endPos; Clone carries both over.
        /// </summary>
        internal int CharPosition;
        internal int endPos;
        /// <summary>
        /// Request flag read only by the HTML branch of ComputePadding, which pushes the table
        /// CellPadding to cells without their own padding and then clears the flag, so each request
        /// applies once.
        /// </summary>
        internal bool m_bUpdateCellPadding;
        /// <summary>
        /// Gate for UpdateBordersForCell; that method does not clear it, so every call copies the
        /// table border again while it stays set.
        /// </summary>
        internal bool updateBorderForCells;
        /// <summary>
        /// Set by ComputeRowColSpans; while true, the RTF span pass returns at once, so it must be
        /// cleared before spans can be rebuilt from changed rows or merge records.
        /// </summary>
        internal bool m_bRowColSpanComputed;
        internal bool NeedsReLayout;
        /// <summary>
        /// When set, ComputeCellWidthsForRTFTables takes the table width as the sum of the column
        /// widths and does not subtract cell or table borders.
        /// </summary>
        internal bool isDesignTime;

        /// <summary>
        /// Code groups follow: row justification, then per-side indices in which top, bottom, left
        /// and right map to 0, 1, 2 and 3 for cell and row borders, padding and spacing, with row
        /// borders adding horizontal 4 and vertical 5 for inner lines.
        /// </summary>
        internal const int TROWJUST_LEFT = 0;
        internal const int TROWJUST_RIGHT = 1;
        internal const int TROWJUST_CENTER = 2;

        internal const int TCELLBORDER_TOP = 0;

        internal const int TCELLBORDER_BOTTOM = 1;

        internal const int TCELLBORDER_LEFT = 2;

        internal const int TCELLBORDER_RIGHT = 3;

        /* BORDER TABLE DESCRIPTOR */

        internal const int TROWBORDER_TOP = 0;

        internal const int TROWBORDER_BOTTOM = 1;

        internal const int TROWBORDER_LEFT = 2;

        internal const int TROWBORDER_RIGHT = 3;

        internal const int TROWBORDER_HORZ = 4;

        internal const int TROWBORDER_VERT = 5;

        /* SHD TABLE DESCRIPTOR */

        internal const int TCELLPATTERN_HORIZ = 0;

        internal const int TCELLPATTERN_VERT = 1;

        internal const int TCELLPATTERN_FDIAG = 2;

        internal const int TCELLPATTERN_BDIAG = 3;

        internal const int TCELLPATTERN_CROSS = 4;

        internal const int TCELLPATTERN_DCROSS = 5;

        internal const int TCELLPATTERN_DARKHORZ = 6;

        internal const int TCELLPATTERN_DARKVERT = 7;

        internal const int TCELLPATTERN_DARKFDIAG = 8;

        internal const int TCELLPATTERN_DARKBDIAG = 9;

        internal const int TCELLPATTERN_DARKCROSS = 10;

        internal const int TCELLPATTERN_DARKDCROSS = 11;


        internal const int TCELLVERTALIGN_TOP = 0;

        internal const int TCELLVERTALIGN_CENTER = 1;

        internal const int TCELLVERTALIGN_BOTTOM = 2;

        internal const int TCELLVERTALIGN_LRTB = 3;

        internal const int TCELLVERTALIGN_RLTB = 4;

        internal const int TCELLVERTALIGN_LRBT = 5;

        internal const int TCELLVERTALIGN_LRTBV = 6;

        internal const int TCELLVERTALIGN_RLTBV = 7;

        /******************************/

        /* MARGIN TABLE DESCRIPTOR    */

        internal const int TCELLPAD_TOP = 0;

        internal const int TCELLPAD_BOTTOM = 1;

        internal const int TCELLPAD_LEFT = 2;

        internal const int TCELLPAD_RIGHT = 3;

        internal const int TCELLPADU_TOP = 0;

        internal const int TCELLPADU_BOTTOM = 1;

        internal const int TCELLPADU_LEFT = 2;

        internal const int TCELLPADU_RIGHT = 3;

        internal const int TROWPAD_TOP = 0;

        internal const int TROWPAD_BOTTOM = 1;

        internal const int TROWPAD_LEFT = 2;

        internal const int TROWPAD_RIGHT = 3;

        internal const int TROWPADU_TOP = 0;

        internal const int TROWPADU_BOTTOM = 1;

        internal const int TROWPADU_LEFT = 2;

        internal const int TROWPADU_RIGHT = 3;

        /******************************/

        /* SPACING TABLE DESCRIPTOR   */

        internal const int TCELLSPACING_TOP = 0;

        internal const int TCELLSPACING_BOTTOM = 1;

        internal const int TCELLSPACING_LEFT = 2;

        internal const int TCELLSPACING_RIGHT = 3;

        internal const int TCELLSPACINGU_TOP = 0;

        internal const int TCELLSPACINGU_BOTTOM = 1;

        internal const int TCELLSPACINGU_LEFT = 2;

        internal const int TCELLSPACINGU_RIGHT = 3;

        // Types of Boundaries for CrossRef(decides their printing position)
        internal const int TABLESTART = 1;
        /// <summary>
        /// Values are not in declaration order: the table start is 1, row start 2, cell start 3,
        /// cell end 4, row end 5 and table end 6.
        /// </summary>
        internal const int TABLEEND = 6;
        internal const int TABLECELLSTART = 3;
        internal const int TABLECELLEND = 4;
        internal const int TABLEROWSTART = 2;
        internal const int TABLEROWEND = 5;

        /// <summary>
        /// Stocke la liste des informations de fusion des cellules.
        /// </summary>
        private MergedCellList m_mrcl = new MergedCellList();

        /// <summary>
        /// TCELLVERTALIGN_TOP + 6 gives 6; SetWidthAndLocation moves an HTML table only for 1
        /// (centered) or 2 (right-aligned), so the default leaves Location.X as it is.
        /// </summary>
        internal byte Justification = TCELLVERTALIGN_TOP + 6; // Justification for the table

        /// <summary>
        /// Original width; a value of zero or less makes the cell-width methods fall back to the
        /// width passed to them, and a larger value is clamped to that width.
        /// </summary>
        private NumericUnit realWidth = new NumericUnit();

        /// <summary>
        /// Sets every default before the HTML flag decides padding and spacing; Clone relies on
        /// this constructor and then overwrites most of these values.
        /// </summary>
        internal ReportTable(bool isHtmlTable)
            : base(DeviceInfo.Default)
        {
            this.m_isHtmlTable = isHtmlTable;
            FixedWidth = false;
            TableRender = new ht();
            m_BorderWidth = new RowBorderWidth();
            CalculateOutsideBorder = true;
            Attributes = new TableAttributes();
            realWidth = new NumericUnit();

            // HTML tables start with a small non-zero padding and spacing of 0.01, while RTF
            // tables start at zero and take their values from a row in ComputePadding.
            if (this.m_isHtmlTable)
            {
                CellPadding = 0.01f;
                CellSpacing = 0.01f;
            }
            else
            {
                CellSpacing = 0.0f;
                CellPadding = 0.0f;
            }
            // With the Item type, CalculateValue returns these amounts unchanged, so later sums
            // use them as they are.
            Attributes.CellPadding.Type = UnitType.Item;
            Attributes.CellSpacing.Type = UnitType.Item;
        }

        /// <summary>
        /// Initialisation d'une nouvelle instance de la classe ReportTable
        /// </summary>
        internal ReportTable() : this(false)
        {

        }

        /// <summary>
        /// The optional TableRender handler gets the first chance, and a true result ends
        /// rendering; otherwise the visible rows draw themselves in order and, on a GDI+ context
        /// only, the border lines are drawn last so that they sit on top of the cell content.
        /// </summary>
        internal virtual void Render(IRenderContext context)
        {
            if (TableRender != null)
            {
                //TableRender调用时，如果返回True，则表明由自己的Render类Render完毕
                //返回False,表示尚未Render完成，仍然需要执行下面的Render维持行为
                if (TableRender.TableRender(this, context) == true)
                    return;
            }
            // Rows hidden by merging or layout are skipped entirely.
            foreach (SplittableTableRow row in Rows)
            {
                if (!row.Visible)
                    continue;
                row.Render(context);
            }
            // Other context types receive no border lines from this method.
            if (context is GraphicsRenderContext prc)
            {
                RenderBorderLines(this.BorderLines, prc.Graphics, prc.Offset);
            }
        }

        /// <summary>
        /// Scales each border line from table units to device pixels with the graphics DPI, shifts
        /// it by the offset, draws it with anti-aliasing and square caps, and then puts the
        /// original smoothing mode back.
        /// </summary>
        private static void RenderBorderLines(ArrayList borderLines, Graphics graphics, PointF offset)
        {
            var xScale = graphics.DpiX;
            var yScale = graphics.DpiY;
            var start = PointF.Empty;
            var end = PointF.Empty;
            var pen = new Pen(Color.Black);
            pen.SetLineCap(System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.DashCap.Flat);
            var prevSmoothingMode = graphics.SmoothingMode;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            {
                var inx = borderLines.Count;
                for (var j = 0; j < inx; ++j)
                {
                    var borderLine = borderLines[j] as BorderLine;
                    // Example: a start point of (1, 0.5) with an offset of (0.25, 0) at 96 DPI is
                    // drawn at (96 + 24, 48) = (120, 48).
                    start.X = borderLine.StartPoint.X * xScale;
                    start.Y = borderLine.StartPoint.Y * yScale;
                    start.X += offset.X * xScale;
                    start.Y += offset.Y * yScale;

                    end.X = borderLine.EndPoint.X * xScale;
                    end.Y = borderLine.EndPoint.Y * yScale;
                    end.X += offset.X * xScale;
                    end.Y += offset.Y * yScale;

                    pen.Color = borderLine.Color;
                    // Thickness uses the horizontal DPI for every line, so a thickness of 0.01 at
                    // 96 DPI gives a pen about 0.96 pixels wide.
                    pen.Width = borderLine.Thickness * xScale;
                    pen.DashStyle = borderLine.Style.ToGdi();

                    graphics.DrawLine(pen, start, end);
                }
            }
            // The single pen is reused for every line and disposed only after the loop; the
            // previous smoothing mode is then restored.
            pen.Dispose();
            graphics.SmoothingMode = prevSmoothingMode;
        }

        /// <summary>
        /// Clears the split state of the rows after index counter, while leaving that row and the
        /// ones before it unchanged. Example: with counter 2 in a five-row table, rows 3 and 4 get
        /// hasSplit false and splitCounter 0. A counter at or past the last row does nothing.
        /// </summary>
        internal void ResetComingRows(int counter)
        {
            var rowCnt = Rows.Count;

            if (counter >= rowCnt)
            {
                return;
            }

            // The loop starts at counter + 1, so the row at counter keeps its split state.
            for (var i = counter + 1; i < rowCnt; i++)
            {
                if (1 < rowCnt)
                {
                    ((SplittableTableRow)Rows[i]).hasSplit = false;
                    ((SplittableTableRow)Rows[i]).splitCounter = 0;
                }
            }
        }

        #region Compute WidthValues

        /// <summary>
        /// Places the table and sizes its cells. RTF tables take their position and preferred width
        /// from the row's layout values, divided by 1440. HTML tables take the width from
        /// Attributes and align on Justification. Either branch ends by converting cell widths to
        /// absolute values.
        /// </summary>
        internal void SetWidthAndLocation(SplittableTableRow row, float totalContentWidth)
        {
            if (!IsHTMLTable)
            {
                // Y comes from m_trowY, but X is replaced on the next step by m_leftOffset, so
                // m_trowX has no lasting effect on the location.
                Location = new PointF(row.TableRowInfo.m_trowX / 1440f, row.TableRowInfo.m_trowY / 1440f);

                var x = row.TableRowInfo.m_leftOffset / 1440f;
                Location = new PointF(x, Location.Y);

                // A negative left offset is clamped so that the table never starts left of zero.
                if (Location.X <= 0)
                {
                    var x1 = 0.0f;
                    Location = new PointF(x1, Location.Y);
                }
                // -1 marks an absent width; any other value is stored with the Pixel type, which
                // CalculateValue later divides by 1440.
                if (row.TableRowInfo.realWidth != -1)
                {
                    RealWidth.Type = UnitType.Pixel;
                    RealWidth.Value = row.TableRowInfo.realWidth;
                }
                // Example: m_preferredWidth 8640 gives 6; with totalContentWidth 6.5 it stays 6,
                // row borders of 0.01 each make it 5.98, and with X = 0.5 Attributes.Width becomes
                // 5.48.
                var tableWidth = CalculateValue(null, row.TableRowInfo.m_preferredWidth, UnitType.Pixel);
                TableLayout = TableLayoutType.Fixed;
                if (tableWidth >= totalContentWidth)
                {
                    tableWidth = totalContentWidth;
                }
                tableWidth -= (row.BorderWidth.Left + row.BorderWidth.Right);
                Attributes.Width.Type = UnitType.Item;
                Attributes.Width.Value = tableWidth - Location.X;
                // Cells are sized against the space right of the table start, for example 6.5 -
                // 0.5 = 6.0; that call then rewrites Attributes.Width.Value, so its result is the
                // final table width.
                ComputeCellWidthsForRTFTables(totalContentWidth - Location.X);
            }
            else
            {
                // The HTML width is read as Item, so CalculateValue returns it unchanged.
                var tableWidth = CalculateValue(null, Attributes.Width.Value, UnitType.Item);
                Attributes.Width.Type = UnitType.Item;
                var boundedWidth = BorderWidth.Left + BorderWidth.Right;
                // A width of zero or less switches to automatic layout and sizes the cells against
                // 0, so the width falls back to realWidth when that is positive.
                if (tableWidth <= 0)
                {
                    // Set this to fill at 0,0
                    TableLayout = TableLayoutType.Auto;
                    tableWidth = 0;
                    ComputeCellWidthsForHtmlTables(tableWidth);
                }
                else if (tableWidth >= totalContentWidth)
                {
                    tableWidth = totalContentWidth - boundedWidth;
                    ComputeCellWidthsForHtmlTables(tableWidth);
                }
                else
                {
                    tableWidth -= boundedWidth;
                    ComputeCellWidthsForHtmlTables(tableWidth);
                }
                // Read again because ComputeCellWidthsForHtmlTables has just overwritten
                // Attributes.Width.Value with the width left after the cell borders.
                tableWidth = CalculateValue(null, Attributes.Width.Value, UnitType.Item);
                var finalwidth = tableWidth;
                // Example: total 6.5, width 4, table borders 0.01 + 0.01 and Bounds.Width 0.5 give
                // a final width of 4.52; centering then sets X to 0.99, and right alignment sets X
                // to 1.98.
                if (Justification != TCELLVERTALIGN_TOP)
                {
                    if (Justification == TCELLVERTALIGN_CENTER)
                    {
                        finalwidth = finalwidth + (BorderWidth.Left + BorderWidth.Right) + Bounds.Width;
                        var x = (totalContentWidth - finalwidth) / 2;
                        Location = new PointF(x, Location.Y);
                    }
                    else if (Justification == TCELLVERTALIGN_BOTTOM)
                    {
                        finalwidth = finalwidth + (BorderWidth.Left + BorderWidth.Right) + Bounds.Width;
                        var x = totalContentWidth - finalwidth;
                        Location = new PointF(x, Location.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Propagates padding to cells. RTF tables use the first visible row as the template,
        /// filling every negative, that is unset, cell padding side from it. HTML tables do work
        /// only while m_bUpdateCellPadding is set. A table without rows is left untouched.
        /// </summary>
        internal void ComputePadding()
        {
            if (Rows.Count <= 0)
                return;
            if (!IsHTMLTable)
            {
                var rowCount = Rows.Count;
                SplittableTableRow defRow = null;
                // If no row is visible, the loop ends with defRow pointing at the last row, so
                // that row serves as the template.
                for (var i = 0; i < rowCount; i++)
                {
                    defRow = (SplittableTableRow)Rows[i];
                    if (defRow.Visible)
                        break;
                }

                if (defRow == null)
                {
                    return;
                }
                Attributes.CellPadding.Top.Value = defRow.CellPadding.Top.Value;
                Attributes.CellPadding.Bottom.Value = defRow.CellPadding.Bottom.Value;
                Attributes.CellPadding.Left.Value = defRow.CellPadding.Left.Value;
                Attributes.CellPadding.Right.Value = defRow.CellPadding.Right.Value;
                // Only half the row spacing is kept at the table level; for example, a row spacing
                // of 0.04 gives 0.02.
                Attributes.CellSpacing.Value = defRow.CellSpacing.Value / 2;
                foreach (SplittableTableRow theRow in Rows)
                {
                    foreach (RenderableCell theCell in theRow.Cells)
                    {
                        // Each side is filled separately, so a cell keeps any side that it set
                        // itself.
                        if (theCell.Attributes.Padding.Top.Value < 0)
                            theCell.Attributes.Padding.Top.Value = Attributes.CellPadding.Top.Value;
                        if (theCell.Attributes.Padding.Right.Value < 0)
                            theCell.Attributes.Padding.Right.Value = Attributes.CellPadding.Right.Value;
                        if (theCell.Attributes.Padding.Bottom.Value < 0)
                            theCell.Attributes.Padding.Bottom.Value = Attributes.CellPadding.Bottom.Value;
                        if (theCell.Attributes.Padding.Left.Value < 0)
                            theCell.Attributes.Padding.Left.Value = Attributes.CellPadding.Left.Value;
                        var top = theCell.Attributes.Padding.Top.Value;
                        var bottom = theCell.Attributes.Padding.Bottom.Value;
                        var left = theCell.Attributes.Padding.Left.Value;
                        var right = theCell.Attributes.Padding.Right.Value;
                        // Example: padding of 0.05 on all four sides marks the cell as
                        // SameAsWholeTable, while 0.05, 0.05, 0.1 and 0.05 does not.
                        if (top == bottom && top == left && top == right)
                            theCell.Attributes.Padding.SameAsWholeTable = true;
                    }
                }
            }
            else if (m_bUpdateCellPadding)
            {
                // Only cells without their own padding are overwritten; cells with their own
                // padding keep it.
                foreach (SplittableTableRow theRow in Rows)
                {
                    foreach (RenderableCell theCell in theRow.Cells)
                    {
                        if (theCell.HasOwnPadding == false)
                        {
                            theCell.Attributes.Padding.Value = CellPadding;
                            theCell.Attributes.Padding.SameAsWholeTable = true;
                        }
                    }
                }
                m_bUpdateCellPadding = false;
            }
        }

        /// <summary>
        /// Copies the table border, spacing and padding onto every row of an HTML table, including
        /// hidden rows; RTF tables are left untouched.
        /// </summary>
        internal void UpdateRowsForHTMLTables()
        {
            if (IsHTMLTable)
            {
                foreach (SplittableTableRow theRow in Rows)
                {
                    this.Attributes.Border.CopyTo(theRow.Border);
                    theRow.CellSpacing = Attributes.CellSpacing;
                    theRow.CellPadding = Attributes.CellPadding;
                }
            }
        }

        /// <summary>
        /// Returns the first visible cell with the most text lines, so on a tie the leftmost cell
        /// wins. A null row or a row without cells gives null.
        /// </summary>
        internal static RenderableCell GetCellWithMaxLines(SplittableTableRow row)
        {
            if (row == null)
            {
                return null;
            }

            var noOfCols = row.Cells.Count;
            if (noOfCols <= 0)
            {
                return null;
            }
            var maxIndex = 0;
            var maxLines = 0;
            for (var i = 0; i < noOfCols; i++)
            {
                var cell = (RenderableCell)row.Cells[i];
                // Hidden cells never count, even when they hold more lines than the others.
                if (cell.Visible && cell.Lines.Count > maxLines)
                {
                    maxLines = cell.Lines.Count;
                    maxIndex = i;
                }
            }
            // If no visible cell has any line, maxIndex stays 0 and the first cell is returned,
            // even when it is hidden.
            return row.Cells[maxIndex] as RenderableCell;
        }

        /// <summary>
        /// For HTML tables with updateBorderForCells set, copies the table border onto each cell of
        /// a visible row whose ShouldUpdateBorder is true; cells in hidden rows keep their borders.
        /// </summary>
        internal void UpdateBordersForCell()
        {
            if (!IsHTMLTable) return;
            if (!updateBorderForCells) return;

            var rowCnt = Rows.Count;
            for (var i = 0; i < rowCnt; i++)
            {
                var theRow = (SplittableTableRow)Rows[i];
                if (!theRow.Visible) continue;
                var colCnt = theRow.Cells.Count;
                for (var j = 0; j < colCnt; j++)
                {
                    var theCell = (RenderableCell)theRow.Cells[j];
                    if (theCell.ShouldUpdateBorder)
                    {
                        Attributes.Border.CopyTo(theCell.Attributes.Border);
                    }
                }
            }
        }

        /// <summary>
        /// Recherche la cellule aux index spécifiés.
        /// </summary>
        /// <param name="rowIndex">L'index de ligne.</param>
        /// <param name="colIndex">L'index de colonne.</param>
        /// <returns></returns>
        internal RenderableCell GetCellAt(int rowIndex, int colIndex)
        {
            // Passing -1 as xWidth makes FindTableCellAt do a plain index lookup; a row or column
            // past the end gives null.
            return FindTableCellAt(rowIndex, colIndex, -1);
        }

        /// <summary>
        /// Picks a layout row from the largest RowSpan in the row. Example: with no spans, row 5
        /// maps to LayoutRows[5]; if any cell in row 5 has RowSpan 3, the result is LayoutRows[2],
        /// because the index then comes from the span, not from rowIndex.
        /// </summary>
        internal LayoutRow GetLayoutRow(int rowIndex, out int layoutRowIndex)
        {
            var theRow = (SplittableTableRow)Rows[rowIndex];
            var noOfCols = theRow.Cells.Count;
            var maxRowSpan = 1;

            for (var i = 0; i < noOfCols; i++)
            {
                var cell = (RenderableCell)theRow.Cells[i];
                if (cell.Attributes.RowSpan > maxRowSpan)
                    maxRowSpan = cell.Attributes.RowSpan;
            }

            var layoutIndex = maxRowSpan == 1 ? rowIndex : maxRowSpan - 1;
            var layoutRow = LayoutRows[layoutIndex];
            layoutRowIndex = layoutIndex;
            return layoutRow;
        }

        /// <summary>
        /// Resizes the cells within this table similar to Resize(), but without resizing the table itself.
        /// </summary>
        /// <param name="totalTableWidth">The new width of this table.</param>
        internal void UpdateCellWidthsForTable(float totalTableWidth)
        {
            var totRowCount = Rows.Count;
            if (totRowCount < 0)
            {
                return;
            }

            // realWidth sets the target width; zero or less falls back to totalTableWidth, and any
            // larger value is clamped to totalTableWidth.
            var tableWidth = CalculateValue(null, realWidth.Value, realWidth.Type);

            if (tableWidth <= 0)
            {
                tableWidth = totalTableWidth;
            }
            else if (tableWidth > totalTableWidth)
            {
                tableWidth = totalTableWidth;
            }
            // Each row is handled on its own, so percentages are resolved against the width left
            // in that row.
            for (var rowIndex = 0; rowIndex < totRowCount; rowIndex++)
            {
                var theRow = (SplittableTableRow)Rows[rowIndex];
                // A null or empty row ends the whole method rather than skipping to the next row,
                // so later rows keep their widths.
                if (theRow == null || theRow.Cells.Count == 0)
                {
                    return;
                }

                var noOfCols = theRow.Cells.Count;

                var sumOfProportionalUnits = 0.0f;
                var sumOfFixedUnits = 0.0f;

                for (var i = 0; i < noOfCols; i++)
                {
                    var cell = (RenderableCell)theRow.Cells[i];

                    // Percentages are summed, and every other width type is treated as a fixed
                    // amount.
                    if (cell.Attributes.Width.Type == UnitType.Percent)
                    {
                        sumOfProportionalUnits += cell.Attributes.Width.Value;
                    }
                    else
                    {
                        sumOfFixedUnits += cell.Attributes.Width.Value;
                    }
                }
                float pUnitWidth;
                if (RealWidth.Value == 0d)
                {
                    pUnitWidth = tableWidth;
                }
                else
                {
                    pUnitWidth = tableWidth;
                }

                // Fixed widths are taken out first, and the percentage cells share what is left.
                pUnitWidth -= sumOfFixedUnits;

                // Example: table 6 with cells of 2 fixed, 30% and 70% leaves 4, so the percentage
                // cells become 1.2 and 2.8 with the Item type; if nothing is left, the percentages
                // stay as they are.
                if (pUnitWidth > 0)
                {
                    for (var i = 0; i < noOfCols; i++)
                    {
                        var cell = (RenderableCell)theRow.Cells[i];

                        if (cell.Attributes.Width.Type == UnitType.Percent)
                        {
                            cell.Attributes.Width.Type = UnitType.Item;

                            if (sumOfProportionalUnits != 0)
                            {
                                cell.Attributes.Width.Value = pUnitWidth * cell.Attributes.Width.Value / sumOfProportionalUnits;
                            }
                        }
                        else
                        {
                            sumOfFixedUnits += cell.Attributes.Width.Value;
                        }
                    }
                }
            }
        }

        #endregion Compute Width Values

        /// <summary>
        /// Provient ou définit les largeurs d’origine
        /// </summary>
        internal NumericUnit RealWidth
        {
            get
            {
                return realWidth;
            }
            set
            {
                realWidth = value;
            }
        }

        /// <summary>
        /// Builds a text dump of the table's CharPosition and endPos, followed by one line per cell
        /// with its CurrentPosition and EndPosition; entries that are not RenderableCell are
        /// skipped.
        /// </summary>
        internal string PrintCpAndEndP()
        {
            var sb = new StringBuilder();
            // The line break and tab are appended to endPos before formatting, so they follow the
            // end value on the first line.
            sb.AppendFormat("table->cp:{0} endPos: {1}", CharPosition, endPos + "\r\n\t");

            var theRow = 0;
            var nRow = Rows.Count;
            RenderableCell theCell;
            for (theRow = 0; theRow < nRow; theRow++)
            {
                var nCell = ((SplittableTableRow)Rows[theRow]).Cells.Count;
                for (var theCol = 0; theCol < nCell; theCol++)
                {
                    var row = (SplittableTableRow)Rows[theRow];

                    theCell = row.Cells[theCol] as RenderableCell;
                    if (theCell != null)
                        sb.Append(string.Format(CultureInfo.InvariantCulture, "\r\ncell({0},{1})->cp:{2} endPos:{3}", theRow, theCol, theCell.CurrentPosition, theCell.EndPosition));
                }
            }
            return sb.ToString();
        }

        internal bool IsHTMLTable
        {
            get
            {
                return m_isHtmlTable;
            }
        }

        /// <summary>
        /// DoRowSpans reads this list; replacing it changes which vertical merges the next span
        /// computation applies.
        /// </summary>
        internal MergedCellList MergedCells
        {
            get { return m_mrcl; }
            set { m_mrcl = value; }
        }

        /// <summary>
        /// Provient ou définit les largeurs des bordures de cellule
        /// </summary>
        internal RowBorderWidth BorderWidth
        {
            get
            {
                return m_BorderWidth;
            }
            set
            {
                m_BorderWidth = value;
            }
        }

        /// <summary>
        /// Shorthand for a row looked up by index and cast to SplittableTableRow.
        /// </summary>
        internal SplittableTableRow this[int index] => (SplittableTableRow)Rows[index];

        /// <summary>
        /// Builds a text dump with one line per cell, giving the row and column index, RowSpan,
        /// ColSpan and visibility, for checking the results of ComputeRowColSpans.
        /// </summary>
        internal string PrintRowColSpans()
        {
            var sb = new StringBuilder();

            var theRow = 0;
            var nRow = Rows.Count;
            for (theRow = 0; theRow < nRow; theRow++)
            {
                var r = (SplittableTableRow)Rows[theRow];

                var nCell = r.Cells.Count;
                for (var theCol = 0; theCol < nCell; theCol++)
                {
                    var cell = r.Cells[theCol];
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "\r\ncell({0},{1}):RowSpan:{2} ColSpan:{3} Visible:{4}", theRow, theCol, cell.Attributes.RowSpan, cell.Attributes.ColSpan, cell.Visible));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sets every cell's RowSpan to 1 so that DoRowSpans starts from unmerged cells and no -1
        /// mark left from an earlier pass remains.
        /// </summary>
        private void ResetRowSpans()
        {
            var noOfRows = Rows.Count;
            for (var rowIndex = 0; rowIndex < noOfRows; rowIndex++)
            {
                var noOfCols = Rows[rowIndex].Cells.Count;
                for (var colIndex = 0; colIndex < noOfCols; colIndex++)
                {
                    Rows[rowIndex].Cells[colIndex].Attributes.RowSpan = 1;
                }
            }
        }

        /// <summary>
        /// Sets every cell's ColSpan to 1 before DoColSpans assigns fresh spans.
        /// </summary>
        private void ResetColSpans()
        {
            var noOfRows = Rows.Count;
            for (var rowIndex = 0; rowIndex < noOfRows; rowIndex++)
            {
                var noOfCols = Rows[rowIndex].Cells.Count;
                for (var colIndex = 0; colIndex < noOfCols; colIndex++)
                {
                    Rows[rowIndex].Cells[colIndex].Attributes.ColSpan = 1;
                }
            }
        }

        /// <summary>
        /// Implements the algorithm for column spans.
        /// Can similarly work for row spans, if we exchange the definition of xWidths with the definition of yWidths
        /// and if we could rework the algorithm somewhat to work with columns also.
        /// </summary>
        private void DoColSpans()
        {
            // Collects the distinct right-edge positions (xWidth) of all cells in all rows and
            // sorts them into a column grid, so that each cell spans the grid columns up to its
            // own edge.
            SplittableTableRow theRow;
            var noOfRows = Rows.Count;

            // Contains keeps each edge once, so the grid has one column per distinct position.
            var xWidths = new ArrayList();

            for (var rowIndex = 0; rowIndex < noOfRows; rowIndex++)
            {
                theRow = (SplittableTableRow)Rows[rowIndex];
                foreach (RenderableCell theCell in theRow.Cells)
                {
                    if (!xWidths.Contains(theCell.TableCellInfo.xWidth))
                    {
                        xWidths.Add(theCell.TableCellInfo.xWidth);
                    }
                }
            }

            // Code included to sort the Cells before doing the Cell Merging
            // For eg: Crosstab displayng cell widths not in correct sequence.

            var cellMgr = new IntegerComparer();
            // IntegerComparer orders the boxed ints ascending; for example, edges 3000, 1000 and
            // 2000 become 1000, 2000 and 3000.
            xWidths.Sort(cellMgr);

            var xSortedWidths = new int[xWidths.Count];

            // copy the sorted xWidths to an Int Array for calculations
            var idx = 0;
            // The boxed values are copied into an int array so that the span loop can compare them
            // directly.
            foreach (int TempVal in xWidths)
            {
                xSortedWidths[idx] = TempVal;
                idx = idx + 1;
            }

            var noOfWidths = xSortedWidths.GetLength(0);

            // colIndex counts the grid columns already used in the row, and each cell takes the
            // columns from colIndex up to its own edge.
            for (var rowIndex = 0; rowIndex < noOfRows; rowIndex++)
            {
                theRow = (SplittableTableRow)Rows[rowIndex];
                var noOfCols = theRow.Cells.Count;

                var colIndex = 0;

                for (var i = 0; i < noOfCols; i++)
                {
                    var theCell = (RenderableCell)theRow.Cells[i];
                    // a cell belongs at colIndex till it's width;
                    var nextCellStartsColIndex = theCell.TableCellInfo.xWidth;

                    // Finds the first sorted edge not left of the cell's edge; zero edges are
                    // skipped, so a cell with edge 0 lands on the first non-zero edge.
                    for (var j = 0; j < noOfWidths; j++)
                    {
                        // skip if 0
                        if ((xSortedWidths[j] == 0) || (xSortedWidths[j] < nextCellStartsColIndex))
                        {
                            continue;
                        }

                        // assign spans only if that width is greater than or equal
                        // to the next Cell start point.
                        var temp = 0;
                        // Example: with edges 1000, 2000 and 3000, a row of cells ending at 1000
                        // and 3000 gets ColSpan 1 (j 0 + 1 - 0) and then ColSpan 2 (j 2 + 1 - 1).
                        if (xSortedWidths[j] > nextCellStartsColIndex)
                        {
                            // RowSpan -1 marks a cell covered by a vertical merge from DoRowSpans;
                            // its span is only held in temp so that colIndex still advances past
                            // its columns.
                            if (theCell.Attributes.RowSpan != -1)
                            {
                                theCell.Attributes.ColSpan = j - colIndex;
                            }
                            else
                            {
                                temp = j - colIndex;
                            }
                        }
                        else
                        {
                            if (theCell.Attributes.RowSpan != -1)
                            {
                                theCell.Attributes.ColSpan = j + 1 - colIndex;
                            }
                            else
                            {
                                temp = j + 1 - colIndex;
                            }
                        }

                        // Advancing colIndex by the span is what keeps the next cell of the row
                        // aligned to the right grid column.
                        if (theCell.Attributes.RowSpan != -1)
                        {
                            colIndex = colIndex + theCell.Attributes.ColSpan;
                        }
                        else
                        {
                            // Covered cells are hidden and reset to 1 by 1, so they no longer
                            // carry the -1 mark after this pass.
                            colIndex = colIndex + temp;
                            theCell.Visible = false;
                            theCell.Attributes.RowSpan = 1;
                            theCell.Attributes.ColSpan = 1;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Perform the row spanning.
        /// </summary>
        private void DoRowSpans()
        {
            // merge cells from top to bottom.
            var cellCnt = MergedCells.Count;

            // For each recorded merge start, walks down the following rows and absorbs each cell
            // marked bVMerge at the same edge, stopping at the first row that does not continue
            // the merge.
            for (var i = 0; i < cellCnt; ++i)
            {
                var vmcItem = MergedCells[i];
                var rowCnt = Rows.Count;

                // find next cell.
                var xWidth1 = ((RenderableCell)Rows[vmcItem.RowIndex].Cells[vmcItem.ColIndex]).TableCellInfo.xWidth;
                // Example: a start at (0, 1) with bVMerge cells in rows 1 and 2 but not in row 3
                // ends with RowSpan 3, and two cells hidden with RowSpan -1.
                for (var r = vmcItem.RowIndex + 1; r < rowCnt; ++r)
                {
                    // Matching is by right edge, not column index, because rows can hold different
                    // numbers of cells.
                    var nextCell = FindTableCellAt(r, vmcItem.ColIndex, xWidth1);
                    if (nextCell == null || !nextCell.TableCellInfo.bVMerge)
                    {
                        break;
                    }
                    // merge the cell
                    Rows[vmcItem.RowIndex].Cells[vmcItem.ColIndex].Attributes.RowSpan++;
                    // The -1 mark tells DoColSpans to hide the cell and keep only its column
                    // advance.
                    nextCell.Attributes.RowSpan = -1;
                    nextCell.Visible = false;
                }
            }
        }

        /// <summary>
        /// Finds a cell either by index, when xWidth is -1, or as the first cell in the row whose
        /// right edge is at or beyond xWidth. In both modes colIndex must be inside the row's cell
        /// count, and a rowIndex past the last row gives null.
        /// </summary>
        private RenderableCell FindTableCellAt(int rowIndex, int colIndex, int xWidth)
        {
            var rowCnt = Rows.Count;
            if (rowIndex >= rowCnt)
            {
                return null;
            }

            var colCnt = Rows[rowIndex].Cells.Count;
            if (colIndex < 0 || colIndex >= colCnt)
            {
                return null;
            }

            if (xWidth == -1)
            {
                return Rows[rowIndex].Cells[colIndex] as RenderableCell;
            }
            var tRow = (SplittableTableRow)Rows[rowIndex];
            colCnt = tRow.Cells.Count;
            // Example: cells ending at 1000, 2500 and 4000 with xWidth 2000 return the second
            // cell, and xWidth 5000 returns null.
            for (var i = 0; i < colCnt; ++i)
            {
                var theCell = (RenderableCell)tRow.Cells[i];
                if (theCell.TableCellInfo.xWidth >= xWidth)
                {
                    return theCell;
                }
            }

            return null;
        }

        /// <summary>
        /// RTF spans are computed once per table; HTML tables only set the flag, so their spans
        /// stay as they were given.
        /// </summary>
        internal void ComputeRowColSpans()
        {
            if (!IsHTMLTable)
            {
                if (m_bRowColSpanComputed)
                {
                    return;
                }
                // The order matters: row spans must set their -1 marks before DoColSpans reads
                // them, and column spans are reset only after row merging.
                ResetRowSpans();
                DoRowSpans();
                ResetColSpans();
                DoColSpans();
                m_bRowColSpanComputed = true;
            }
            else
            {
                m_bRowColSpanComputed = true;
            }
        }

        /// <summary>
        /// Returns a new row holding clones of the cells at rowIndex; an index out of range, a
        /// table without rows or a null row gives an empty new row. Properties of the source row
        /// itself are not copied.
        /// </summary>
        internal SplittableTableRow GetRowAt(int rowIndex)
        {
            var row = new SplittableTableRow();

            var rowCount = Rows.Count;
            if (rowCount <= 0)
            {
                return row;
            }

            if (rowIndex < 0 || rowIndex >= rowCount)
            {
                return row;
            }

            var theRow = (SplittableTableRow)Rows[rowIndex];
            if (theRow == null)
            {
                return row;
            }

            // Entries whose clone is not a RenderableCell are dropped, so the copy can hold fewer
            // cells than the source.
            var colCount = theRow.Cells.Count;
            for (var i = 0; i < colCount; ++i)
            {
                RenderableCell cellCopy = null;
                if (theRow.Cells[i].Clone() is RenderableCell theCell) cellCopy = theCell;
                if (cellCopy != null)
                {
                    row.Cells.Add(cellCopy);
                }
            }

            return row;
        }

        #region ICloneable Members

        /// <summary>
        /// Builds a new table with the same HTML flag, then copies fields one by one. MergedCells,
        /// BorderLines, Rows and Columns go through their own Clone methods, while Attributes,
        /// Border, m_BorderWidth, RealWidth and TableRender are assigned directly. ClonePrivateTo
        /// is called last with the new table.
        /// </summary>
        public object Clone()
        {
            // The constructor sets padding and spacing defaults, and the assignments below then
            // replace most of them.
            var newtbl = new ReportTable(m_isHtmlTable);
            newtbl.Attributes = Attributes;
            // MergedCellList.Clone copies the struct positions into a new list, so changing one
            // table's merge records leaves the other unaffected.
            newtbl.MergedCells = (MergedCellList)MergedCells.Clone();
            newtbl.Justification = Justification;
            newtbl.CharPosition = CharPosition;
            newtbl.Border = Border;
            newtbl.BorderLines = (ArrayList)BorderLines.Clone();
            newtbl.m_BorderWidth = m_BorderWidth;
            newtbl.Rows = Rows.Clone();
            newtbl.Columns = Columns.Clone();
            newtbl.Location = Location;
            newtbl.CalculateOutsideBorder = CalculateOutsideBorder;
            newtbl.Summary = Summary;
            newtbl.Tag = Tag;
            newtbl.endPos = endPos;
            newtbl.isDesignTime = isDesignTime;
            newtbl.m_bRowColSpanComputed = m_bRowColSpanComputed;
            newtbl.m_bUpdateCellPadding = m_bUpdateCellPadding;
            newtbl.NeedsReLayout = NeedsReLayout;
            newtbl.RealWidth = RealWidth;
            newtbl.updateBorderForCells = updateBorderForCells;
            newtbl.TableRender = TableRender;
            newtbl.TableLayout = TableLayout;
            ClonePrivateTo(newtbl);
            return newtbl;
        }

        #endregion

        /// <summary>
        /// Computing Cell widths if Table is given width
        /// Reset the window width of each of the cells
        /// </summary>
        /// <param name="totalTableWidth"></param>
        /// <returns></returns>
        internal bool ComputeCellWidthsForHtmlTables(float totalTableWidth)
        {
            // Sizes the cells of an HTML table. Columns come from the visible row with the most
            // cells; each column is classed as a no-unit column (-3), a zero-width column (-1), a
            // negative one (-2) or a fixed one. The widths are then fitted to the table width and
            // written into every visible row, and Attributes.Width is set to what is left after
            // cell borders. A table without rows returns false.
            var totRowCount = Rows.Count;
            SplittableTableRow theRow;

            var maxCellsRow = 0;
            var maxCells = 0;
            RenderableCell theCell;

            if (totRowCount <= 0)
            {
                return false;
            }

            // On a tie, the earliest visible row with the most cells becomes the column template.
            for (var i = 0; i < totRowCount; i++)
            {
                theRow = (SplittableTableRow)Rows[i];
                if (theRow.Visible)
                {
                    if (theRow.Cells.Count > maxCells)
                    {
                        maxCellsRow = i;
                        maxCells = theRow.Cells.Count;
                    }
                }
            }
            theRow = (SplittableTableRow)Rows[maxCellsRow];
            if (theRow == null)
            {
                return false;
            }

            // realWidth sets the width; zero or less falls back to totalTableWidth, and any larger
            // value is clamped to it.
            var tableWidth = CalculateValue(null, realWidth.Value, realWidth.Type);
            if (tableWidth <= 0)
            {
                tableWidth = totalTableWidth;
            }
            else if (tableWidth > totalTableWidth)
            {
                tableWidth = totalTableWidth;
            }

            var noOfMaxCols = maxCells; // number of columns in row with maxcells

            var sumOfPUnits = 0;     // sumOfPUnits stands for Comes from Column with Percentage Unit
            var sumOfFixedUnits = 0;   //              sumOfFixedUnits for Fixed Unit colun
            float sumOfColWidths = 0;    //              and sumOfColWidths is the columnwidth sum of the row with maxcells

            var xWidths = new int[noOfMaxCols];
            var cellWidth = new float[noOfMaxCols];

            // Hidden cells in the template row leave both their marker and their width at 0.
            for (var c = 0; c < noOfMaxCols; c++)
            {
                theCell = (RenderableCell)theRow.Cells[c];
                if (theCell.Visible)
                {
                    float w = RenderableCell.CalculateValue(null, theCell.Attributes.Width.Value, theCell.Attributes.Width.Type);
                    var w1 = theCell.BorderWidth.Right + theCell.BorderWidth.Left;

                    // Borders are added to the content width only when both sides are
                    // non-negative, and a negative result is clamped to 0.
                    if (theCell.BorderWidth.Right >= 0 && theCell.BorderWidth.Left >= 0)
                    {
                        w = w + w1;
                    }

                    if (w < 0)
                        w = 0;

                    // A cell with no width unit keeps its measured width, but is counted
                    // separately so that these cells can be scaled together.
                    if (theCell.HasNoWidthUnit)
                    {
                        xWidths[c] = -3;     // Para Percentage Unit Column Width
                        cellWidth[c] = w;    // Column Width
                        sumOfPUnits++;       // Number of  Para Percentage Unit Column 
                        sumOfColWidths = sumOfColWidths + w; // Cimp Width
                    }
                    else if (w == 0)
                    {
                        xWidths[c] = -1;     // Auto_LArge
                    }
                    else if (w < 0)
                    {
                        xWidths[c] = -2;     // Auto_Fixed
                    }
                    else
                    {
                        if (w > 0)
                        {
                            cellWidth[c] = w;
                            sumOfColWidths = sumOfColWidths + w;
                        }
                        sumOfFixedUnits++;
                    }
                }
            }

            // Once a fixed column exists, only extra space is handed out, and a shortfall is left
            // as it is.
            if (sumOfFixedUnits != 0)
            {
                if (sumOfColWidths != tableWidth)
                {
                    if ((tableWidth - sumOfColWidths) > 0)
                    {
                        var numofFixedUnit = noOfMaxCols - sumOfFixedUnits;
                        if (numofFixedUnit == 0)
                        {
                            numofFixedUnit = 1;
                        }

                        // Example: table 6 with template widths 2, 0 and 0 shares 4 / (3 - 1) = 2
                        // into each zero slot. The apply pass below still gives width 0 to the
                        // columns marked -1, so the share reaches only columns whose marker stayed
                        // 0.
                        var widthForeachUnknown = (tableWidth - sumOfColWidths) / numofFixedUnit;
                        for (var i = 0; i < cellWidth.Length; i++)
                        {
                            if (cellWidth[i] == 0)
                            {
                                cellWidth[i] = widthForeachUnknown;
                            }
                        }
                    }
                }
            }
            else if (sumOfPUnits != 0)
            {
                // No-unit columns are only ever shrunk. Example: widths 5 and 3 in a table of 6
                // scale by 0.75 to 3.75 and 2.25, while widths summing to 4 stay unchanged.
                tableWidth = Math.Min(sumOfColWidths, tableWidth);
                if (sumOfColWidths > tableWidth)
                {
                    var pitems = tableWidth / sumOfColWidths;
                    for (var i = 0; i < cellWidth.Length; i++)
                    {
                        if (xWidths[i] == -3)
                        {
                            cellWidth[i] = cellWidth[i] * pitems;
                        }
                    }
                }
            }
            else
            {
                // With neither kind of column, the width is split evenly; for example, 6 across 4
                // columns gives 1.5 each.
                for (var i = 0; i < cellWidth.Length; i++)
                {
                    xWidths[i] = 0;
                    cellWidth[i] = (tableWidth / noOfMaxCols);
                }
            }


            totRowCount = Rows.Count;
            float sumOfCWidths = 0;

            // Cell i in every visible row takes column i of the template row; each width has the
            // cell border removed and is clamped to 0.
            for (var r = 0; r < totRowCount; r++)    // reset window width
            {
                theRow = (SplittableTableRow)Rows[r];
                if (theRow.Visible)
                {
                    var noOfCols = theRow.Cells.Count;
                    sumOfCWidths = 0;
                    for (var i = 0; i < noOfCols; i++)
                    {
                        theCell = (RenderableCell)theRow.Cells[i];
                        var pad = theCell.BorderWidth.Right + theCell.BorderWidth.Left;
                        if (pad < 0)
                        {
                            pad = 0;
                        }
                        // A zero-width column gets width 0 whatever share it was given above.
                        if (xWidths[i] == -1)
                        {
                            theCell.Attributes.Width.Value = 0;
                            theCell.Attributes.Width.Type = UnitType.Item;
                        }
                        else if (xWidths[i] == -2)
                        {
                            var cWidthinP = cellWidth[i] - pad;
                            if (cWidthinP < 0)
                            {
                                cWidthinP = 0;
                            }
                            theCell.Attributes.Width.Value = cWidthinP;
                            theCell.Attributes.Width.Type = UnitType.Item;
                        }
                        else if (xWidths[i] == -3)
                        {
                            if (cellWidth[i] == 0)
                            {
                                theCell.Visible = false;
                            }
                            var cWidthinP = cellWidth[i] - pad;
                            if (cWidthinP < 0)
                            {
                                cWidthinP = 0;
                            }
                            theCell.Attributes.Width.Value = cWidthinP;
                            theCell.Attributes.Width.Type = UnitType.Item;
                        }
                        else
                        {
                            var cWidthinP = cellWidth[i] - pad;
                            if (cWidthinP < 0)
                            {
                                cWidthinP = 0;
                            }
                            theCell.Attributes.Width.Value = cWidthinP;
                            theCell.Attributes.Width.Type = UnitType.Item;
                        }
                        // sumOfCWidths is reset for each visible row, so the final table width
                        // subtracts only the last visible row's border total.
                        sumOfCWidths = sumOfCWidths + pad;
                        // The width is multiplied by ColSpan; for example, a column of 1.48 with
                        // ColSpan 2 becomes 2.96.
                        theCell.Attributes.Width.Value = theCell.Attributes.Width.Value * theCell.Attributes.ColSpan;
                    }
                }
            }

            // Example: table 6 with a last visible row of three cells, each with borders of 0.02,
            // gives 5.94.
            Attributes.Width.Value = tableWidth - sumOfCWidths;
            return true;
        }

        /// <summary>
        /// Sizes the cells of an RTF table like the HTML version, but takes each width from
        /// prefWidth, falling back to Width when prefWidth is 0, and ignores cell visibility when
        /// classifying. A too-narrow table shrinks the fixed columns, while a too-wide table
        /// shrinks to fit the columns. Returns false when there are no rows.
        /// </summary>
        internal bool ComputeCellWidthsForRTFTables(float totalTableWidth)
        {
            int noOfCols;
            var totRowCount = Rows.Count;
            SplittableTableRow theRow;
            float sumOfCWidths;

            var maxCellsRow = 0;
            var maxCells = 0;
            RenderableCell theCell;

            if (totRowCount <= 0)
            {
                return false;
            }

            for (var i = 0; i < totRowCount; i++)
            {
                theRow = (SplittableTableRow)Rows[i];
                if (theRow.Visible)
                {
                    if (theRow.Cells.Count > maxCells)
                    {
                        maxCellsRow = i;
                        maxCells = theRow.Cells.Count;
                    }
                }
            }
            theRow = (SplittableTableRow)Rows[maxCellsRow];
            if (theRow == null)
            {
                return false;
            }

            var tableWidth = CalculateValue(null, realWidth.Value, realWidth.Type);
            if (tableWidth <= 0)
            {
                tableWidth = totalTableWidth;
            }
            else if (tableWidth > totalTableWidth)
            {
                tableWidth = totalTableWidth;
            }

            var noOfMaxCols = maxCells; // number of columns in row with maxcells

            var sumOfPUnits = 0;     // sumOfPUnits stands for Comes from Column with Percentage Unit
            var sumOfFixedUnits = 0;   //              sumOfFixedUnits for Fixed Unit colun
            float sumOfColWidths = 0;    //              and sumOfColWidths is the columnwidth sum of the row with maxcells
            var xWidths = new int[noOfMaxCols];
            var cellWidth = new float[noOfMaxCols];
            for (var c = 0; c < noOfMaxCols; c++)
            {
                theCell = (RenderableCell)theRow.Cells[c];
                var w = RenderableCell.CalculateValue(null, theCell.TableCellInfo.prefWidth.Value, theCell.TableCellInfo.prefWidth.Type);
                if (w == 0)
                {
                    w = RenderableCell.CalculateValue(null, theCell.Attributes.Width.Value, theCell.Attributes.Width.Type);
                }

                if (theCell.HasNoWidthUnit)
                {
                    xWidths[c] = -3;     // Para Percentage Unit Column Width
                    cellWidth[c] = w;    // Column Width
                    sumOfPUnits++;       // Number of  Para Percentage Unit Column 
                    sumOfColWidths = sumOfColWidths + w; // Cimp Width
                }
                else if (w == 0)
                {
                    xWidths[c] = -1;     // Auto_LArge
                }
                else if (w < 0)
                {
                    xWidths[c] = -2;     // Auto_Fixed
                }
                else
                {
                    if (w > 0)
                    {
                        cellWidth[c] = w;
                        sumOfColWidths = sumOfColWidths + w;
                    }
                    sumOfFixedUnits++;
                }
            }

            // At design time the columns set the table width instead of the other way round.
            if (isDesignTime)
            {
                tableWidth = sumOfColWidths;
            }

            var adjustPU = -1f;
            if (sumOfFixedUnits != 0)
            {
                if (sumOfColWidths != tableWidth)
                {
                    // Example: fixed widths 3 and 3 in a table of 5 give -1 / 2 = -0.5 per column,
                    // so both become 2.5, and any zero-width slot becomes -0.5.
                    if (tableWidth < sumOfColWidths)
                    {
                        var effFixedUnit = sumOfFixedUnits;
                        var widthForUnknown = 0.0f;
                        if (effFixedUnit != 0)
                        {
                            widthForUnknown = (tableWidth - sumOfColWidths) / effFixedUnit;
                        }
                        if (widthForUnknown == 0)
                        {
                            widthForUnknown = -1;
                        }
                        for (var i = 0; i < cellWidth.Length; i++)
                        {
                            if (cellWidth[i] == 0)
                            {
                                cellWidth[i] = widthForUnknown;
                            }
                            else
                            {
                                cellWidth[i] = cellWidth[i] + widthForUnknown;
                            }
                        }
                    }
                    else if (sumOfColWidths < tableWidth)
                    {
                        // When the columns are narrower than the table, the table shrinks to their
                        // sum, for example from 6 to 4.
                        tableWidth = sumOfColWidths;
                    }
                    else if (tableWidth > sumOfColWidths)
                    {
                        var numofFixedUnit = noOfMaxCols - sumOfFixedUnits;
                        if (numofFixedUnit == 0)
                        {
                            numofFixedUnit = 1;
                        }

                        var widthForeachUnknown = (tableWidth - sumOfColWidths) / numofFixedUnit;
                        for (var i = 0; i < cellWidth.Length; i++)
                        {
                            if (cellWidth[i] == 0)
                            {
                                cellWidth[i] = widthForeachUnknown;
                            }
                        }
                    }
                }
            }
            else if (sumOfPUnits != 0)
            {
                // Same scaling as the HTML path: no-unit widths are scaled down only when they
                // exceed the table width.
                tableWidth = Math.Min(sumOfColWidths, tableWidth);
                if (sumOfColWidths > tableWidth)
                {
                    var pitems = tableWidth / sumOfColWidths;
                    for (var i = 0; i < cellWidth.Length; i++)
                    {
                        if (xWidths[i] == -3)
                        {
                            cellWidth[i] = cellWidth[i] * pitems;
                        }
                    }
                }
            }
            else
            {
                // With neither kind of column, the width is split evenly among the template row's
                // columns.
                for (var i = 0; i < cellWidth.Length; i++)
                {
                    xWidths[i] = 0;
                    cellWidth[i] = (tableWidth / noOfMaxCols);
                }
            }

            totRowCount = Rows.Count;
            sumOfCWidths = 0;
            float Pad = 0;

            // Writes the widths into every visible row by column position; unlike the HTML path,
            // ColSpan is not applied here.
            for (var r = 0; r < totRowCount; r++)    // reset window width
            {
                theRow = (SplittableTableRow)Rows[r];
                if (theRow.Visible)
                {
                    float sumOfRowWidth = 0;
                    noOfCols = theRow.Cells.Count;
                    sumOfCWidths = 0;

                    var i = 0;
                    for (; i < noOfCols; ++i)
                    {
                        theCell = (RenderableCell)theRow.Cells[i];
                        float pad = 0;
                        // A zero-width column hides the cell, and the other markers hide it only
                        // when its computed width is 0.
                        if (xWidths[i] == -1)
                        {
                            theCell.Visible = false;
                            theCell.Attributes.Width.Value = 0;
                            theCell.Attributes.Width.Type = UnitType.Item;
                        }
                        else if (xWidths[i] == -2)
                        {
                            if (cellWidth[i] == 0)
                            {
                                theCell.Visible = false;
                            }
                            if (isDesignTime)
                            {
                                theCell.Attributes.Width.Value = cellWidth[i];
                            }
                            else
                            {
                                // Outside design time the cell's own borders come out of its
                                // width; for example, 2.5 with borders of 0.01 + 0.01 gives 2.48.
                                theCell.Attributes.Width.Value = cellWidth[i] - (theCell.BorderWidth.Right + theCell.BorderWidth.Left);
                            }

                            theCell.Attributes.Width.Type = UnitType.Item;
                        }
                        else if (xWidths[i] == -3)
                        {
                            if (cellWidth[i] == 0)
                            {
                                theCell.Visible = false;
                            }
                            if (isDesignTime)
                            {
                                theCell.Attributes.Width.Value = cellWidth[i];
                            }
                            else
                            {
                                theCell.Attributes.Width.Value = cellWidth[i] - (theCell.BorderWidth.Right + theCell.BorderWidth.Left);
                            }
                            theCell.Attributes.Width.Type = UnitType.Item;
                        }
                        else
                        {
                            if (isDesignTime)
                            {
                                theCell.Attributes.Width.Value = cellWidth[i];
                            }
                            else
                            {
                                theCell.Attributes.Width.Value = cellWidth[i] - (theCell.BorderWidth.Right + theCell.BorderWidth.Left);
                            }
                            theCell.Attributes.Width.Type = UnitType.Item;
                        }
                        // As in the HTML path, this sum restarts for each visible row, so only the
                        // last visible row's borders count toward the table width.
                        sumOfCWidths += theCell.BorderWidth.Right + theCell.BorderWidth.Left;
                        if (!isDesignTime && adjustPU != -1)
                        {
                            pad = CalculateValue(null, theCell.Attributes.Padding.Left.Value + theCell.Attributes.Padding.Right.Value, theCell.Attributes.Padding.Type);
                            pad *= adjustPU;
                            theCell.Attributes.Width.Value = theCell.Attributes.Width.Value + pad;
                        }
                        sumOfCWidths = sumOfCWidths - pad;
                        sumOfRowWidth += theCell.Attributes.Width.Value;
                    }
                }
            }


            // The table's own left and right borders are taken out as well, with negative totals
            // treated as 0.
            Pad = (BorderWidth.Left + BorderWidth.Right);

            if (Pad < 0)
                Pad = 0;
            // Example: table 5, last-row cell borders 0.04 and table borders 0.02 give 4.94
            // outside design time, while design time keeps 5.
            if (isDesignTime)
            {
                Attributes.Width.Value = tableWidth;
            }
            else
            {
                Attributes.Width.Value = tableWidth - sumOfCWidths - Pad;
            }

            return true;
        }

        /// <summary>
        /// Converts a measurement by its unit type. Item values pass through, Page values are
        /// divided by the horizontal DPI of graphics, and Pixel values are divided by 1440; for
        /// example, 2880 Pixel gives 2 and 192 Page at 96 DPI gives 2. Any other type is returned
        /// unchanged.
        /// </summary>
        internal static float CalculateValue(Graphics graphics, float val, UnitType unitType)
        {
            switch (unitType)
            {
                case UnitType.Item: return val;
                // A Page value needs a non-null graphics, since its DpiX is read.
                case UnitType.Page: return val / graphics.DpiX;
                case UnitType.Pixel: return val / 1440;
            }

            return val;
        }

        /// <summary>
        /// Always returns an empty string, so a table prints as nothing in text output.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Adds the first row's top and bottom border widths to the bounds height, skipping
        /// negative values. Example: a height of 2 with borders of 0.01 and 0.02 gives 2.03; a
        /// table without rows returns the plain height.
        /// </summary>
        internal float GetHeight()
        {
            if (Rows.Count < 1)
                return Bounds.Height;
            var ret = Bounds.Height;
            if (((SplittableTableRow)Rows[0]).BorderWidth.Top >= 0)
            {
                ret += ((SplittableTableRow)Rows[0]).BorderWidth.Top;
            }
            if (((SplittableTableRow)Rows[0]).BorderWidth.Bottom >= 0)
            {
                ret += ((SplittableTableRow)Rows[0]).BorderWidth.Bottom;
            }
            return ret;
        }

        /// <summary>
        /// Shrinks a rectangle inward by the four margins, and negative margins grow it instead.
        /// Example: (0, 0, 10, 5) with left 1, right 2, top 0.5 and bottom 0.5 becomes (1, 0.5, 7,
        /// 4).
        /// </summary>
        internal static RectangleF OffSet(RectangleF bounds, float left, float right, float top, float bottom)
        {
            var offSetRect = bounds;
            offSetRect.X += left;
            offSetRect.Width -= left + right;
            offSetRect.Y += top;
            offSetRect.Height -= top + bottom;
            return offSetRect;
        }

        #region nested classes

        /// <summary>
        /// Provides a the structure to hold the information about the merging of the cells.
        /// </summary>
        internal sealed class MergedCellList : List<CellPosition>, ICloneable
        {
            /// <summary>
            /// The public constructor starts empty, while the private one fills the list from
            /// existing positions for Clone.
            /// </summary>
            public MergedCellList() { }
            private MergedCellList(IEnumerable<CellPosition> items) : base(items) { }

            /// <summary>
            /// Recherche, dans la colonne colIndex, le plus grand index de ligne fusionnée inférieur à curRowIndex.
            /// </summary>
            /// <param name="curRowIndex">L'index de ligne souhaité.</param>
            /// <param name="colIndex">L'index de colonne souhaité.</param>
            /// <returns>L'index de ligne trouvé, ou -1 si aucune ligne ne correspond.</returns>
            internal int GetRowIndex(int curRowIndex, int colIndex)
            {
                // Example: with positions (1, 2), (4, 2) and (6, 2), curRowIndex 5 in column 2
                // gives 4; positions in other columns are ignored, and no earlier row gives -1.
                var res = -1;
                foreach (var mrItem in this)
                {
                    if (mrItem.ColIndex == colIndex)
                    {
                        if (mrItem.RowIndex < curRowIndex && mrItem.RowIndex > res)
                        {
                            res = mrItem.RowIndex;
                        }
                    }
                }

                return res == curRowIndex ? -1 : res;
            }

            /// <summary>
            /// CellPosition is a struct, so the new list holds its own copies of every position.
            /// </summary>
            public object Clone()
            {
                return new MergedCellList(this);
            }
        }

        /// <summary>
        /// One vertical-merge start: DoRowSpans grows the cell at this row and column downward
        /// through the rows whose cells are marked bVMerge.
        /// </summary>
        internal struct CellPosition
        {
            public readonly int RowIndex;
            public readonly int ColIndex;

            internal CellPosition(int rowIndex, int colIndex)
            {
                RowIndex = rowIndex;
                ColIndex = colIndex;
            }
        }

        /// <summary>
        /// Orders boxed ints ascending for ArrayList.Sort in DoColSpans; it never returns 0, so
        /// equal values compare as greater and a null first argument compares as smaller.
        /// </summary>
        internal class IntegerComparer : IComparer
        {
            public int Compare(object obj1, object obj2)
            {
                if (obj1 == null && obj2 == null)
                {
                    return -1;
                }
                if (obj1 == null)
                {
                    return -1;
                }

                var val1 = (int)obj1;
                var val2 = (int)obj2;

                // Example: 1000 against 2000 gives -1, while 2000 against 1000 and 1000 against
                // 1000 both give 1.
                if (val1 < val2)
                {
                    return -1;
                }
                return 1;
            }
        }

        #endregion

    }
}
