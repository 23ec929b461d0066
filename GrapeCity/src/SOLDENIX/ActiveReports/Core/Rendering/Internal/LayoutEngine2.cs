/*
 * Lays out boxes for formatted text and turns them into page fragments. LayoutInline and
 * LayoutInlineContent flow leaf boxes into line boxes that come from an ILineLayoutContext, while
 * floats and absolute or fixed boxes are taken out of the flow. LayoutBlock stacks children
 * vertically. Tables get column widths from either the fixed or the automatic path and then have
 * their cells placed. During these passes the InlineBox2 column objects serve as shared scratch
 * state: LineCount counts rows still covered by a row span, and PaddingTop, ContentWidthLimit and
 * Baseline2 carry width figures between passes. DetermineBreak walks a cloned status tree against
 * a page size, and LayoutFragment and LayoutFragmentRange wrap the outcome in LayoutResult values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class LayoutEngine2
    {
        internal bool Enabled = true;

        /// <summary>
        /// Flows the boxes from the enumerator into line boxes and returns whichever line is still
        /// open, or null, so the caller can keep filling it. The line is passed through the
        /// recursion for HtmlBox children, so nested inline content shares lines with its siblings.
        /// When AddBox returns a box, that box is the part that did not fit. The line is then
        /// committed and the loop runs again on that leftover box without advancing the enumerator.
        /// </summary>
        internal static LineBox LayoutInlineContent(ILineLayoutContext context, LineBox line, IEnumerator enumerator)
        {
            // An empty sequence hands back the incoming line untouched, so the caller's open line
            // survives.
            bool hasNext = enumerator.MoveNext();
            if (!hasNext)
            {
                return line;
            }
            LayoutBox2 box = (LayoutBox2)enumerator.Current;
            // Clearance is checked only for the first box and only when a line is already open,
            // because ApplyClearance may commit that line and replace it through the ref
            // parameter.
            if (box != null && line != null)
            {
                ICssStyleDeclaration firstStyle = box.ComputedStyle();
                ApplyClearance(context, box, firstStyle, ref line);
            }
            while (hasNext && box != null)
            {
                ICssStyleDeclaration style = box.ComputedStyle();
                // A container with children is never measured or added here. It is either placed
                // out of flow, or its children are fed recursively into the same line stream after
                // PrepareToLayout.
                if (box.HasChildren && box is HtmlBox)
                {
                    HtmlBox htmlBox = (HtmlBox)box;
                    if (!TryLayoutOutOfFlow(context, htmlBox, style))
                    {
                        box.PrepareToLayout();
                        line = LayoutInlineContent(context, line, htmlBox.Children.GetEnumerator());
                    }
                    // The outer enumerator advances only after the nested content is done, so
                    // children keep their document order relative to later siblings.
                    hasNext = MoveNext(enumerator, out box);
                    continue;
                }

                // Measure runs before the float and line checks so that Size is current when
                // EstablishFloatBox, RequestLineBox or AddBox reads it.
                box.Measure(context.MaxSize);
                // Only "left" and "right" are recognised, in any letter case. Any other value,
                // including an empty or missing one, keeps FloatLocation.None and the box stays in
                // the line flow.
                string floatValue = style.GetPropertyValue("float");
                FloatLocation floatLocation = FloatLocation.None;
                if ("left".Equals(floatValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    floatLocation = FloatLocation.Left;
                }
                else if ("right".Equals(floatValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    floatLocation = FloatLocation.Right;
                }
                if (floatLocation != FloatLocation.None)
                {
                    // A float inside a container that is itself floated is not registered again.
                    // It falls through and flows as ordinary inline content inside that float.
                    LayoutBox2 container = box.Container as LayoutBox2;
                    if (container == null || container.FloatLocation == FloatLocation.None)
                    {
                        box.FloatLocation = floatLocation;
                        if (box is HtmlBox)
                        {
                            // A floated HtmlBox has its own content laid out by LayoutInline
                            // before EstablishFloatBox registers it with the context.
                            LayoutInline((HtmlBox)box);
                        }
                        context.EstablishFloatBox(box);
                        hasNext = MoveNext(enumerator, out box);
                        continue;
                    }
                }

                // With no open line, a new one is requested for this box. A BreakBox is added and
                // the line committed at once, which ends the line at the break.
                if (line == null)
                {
                    line = context.RequestLineBox(box);
                    if (box is BreakBox)
                    {
                        box = line.AddBox(box);
                        context.CommitLineBox(line, true);
                        line = null;
                        hasNext = MoveNext(enumerator, out box);
                    }
                    else
                    {
                        // A null result means the whole box fit, so the enumerator advances.
                        // Otherwise the remainder is carried into the next iteration on a fresh
                        // line.
                        box = line.AddBox(box);
                        if (box != null)
                        {
                            context.CommitLineBox(line, true);
                            line = null;
                        }
                        else
                        {
                            hasNext = MoveNext(enumerator, out box);
                        }
                    }
                }
                else
                {
                    // The height the box's style asks for is truncated to an int. When it exceeds
                    // the open line's height, the line is first grown, for example from 240 to
                    // 360, so the taller box can be tried on it.
                    int lineHeight = (int)LineBox.DetermineLineHeight(style, box.Content.Element, box.PseudoContext);
                    if (lineHeight > line.Size.Height)
                    {
                        float previousHeight = line.Size.Height;
                        line = context.ResizeLineBox(line, box, new SizeF(line.Size.Width, lineHeight));
                        // In this branch a BreakBox is not added to the line. The enlarged line is
                        // committed and the break itself is consumed.
                        if (box is BreakBox)
                        {
                            context.CommitLineBox(line, true);
                            line = null;
                            hasNext = MoveNext(enumerator, out box);
                        }
                        else
                        {
                            box = line.AddBox(box);
                            if (box != null)
                            {
                                // If part of the box still overflows, the line goes back to its
                                // previous height before it is committed, and the leftover starts
                                // the next line.
                                line = context.ResizeLineBox(line, box, new SizeF(line.Size.Width, previousHeight));
                                context.CommitLineBox(line, true);
                                line = null;
                            }
                            else
                            {
                                hasNext = MoveNext(enumerator, out box);
                            }
                        }
                    }
                    else if (box is BreakBox)
                    {
                        context.CommitLineBox(line, true);
                        line = null;
                        hasNext = MoveNext(enumerator, out box);
                    }
                    else
                    {
                        box = line.AddBox(box);
                        if (box == null)
                        {
                            hasNext = MoveNext(enumerator, out box);
                        }
                        else
                        {
                            context.CommitLineBox(line, true);
                            line = null;
                        }
                    }
                }
            }
            // The result may be a partly filled line, which LayoutInline or an outer recursion
            // level commits or keeps filling.
            return line;
        }

        /// <summary>
        /// Uses an as-cast, so an item that is not a LayoutBox2 comes back as a null box with a
        /// true result. Every caller's loop needs box != null, so such an item ends that loop.
        /// </summary>
        private static bool MoveNext(IEnumerator enumerator, out LayoutBox2 box)
        {
            if (enumerator.MoveNext())
            {
                box = enumerator.Current as LayoutBox2;
                return true;
            }
            box = null;
            return false;
        }

        /// <summary>
        /// Returns true when the box has been taken out of the line flow, either as a float or as
        /// an absolute or fixed box. Float is checked first, so a box that has both a float value
        /// and an absolute position is treated as a float. Any other position value returns false
        /// and leaves the box to normal flow.
        /// </summary>
        private static bool TryLayoutOutOfFlow(ILineLayoutContext context, HtmlBox box, ICssStyleDeclaration style)
        {
            string floatValue = style.GetPropertyValue("float");
            if ("left".Equals(floatValue, StringComparison.InvariantCultureIgnoreCase))
            {
                box.FloatLocation = FloatLocation.Left;
                box.Measure(context.MaxSize);
                context.EstablishFloatBox(box);
                return true;
            }
            if ("right".Equals(floatValue, StringComparison.InvariantCultureIgnoreCase))
            {
                box.FloatLocation = FloatLocation.Right;
                box.Measure(context.MaxSize);
                context.EstablishFloatBox(box);
                return true;
            }
            string position = style.GetPropertyValue("position");
            if (!"absolute".Equals(position, StringComparison.InvariantCultureIgnoreCase) && !"fixed".Equals(position, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            box.Measure(context.MaxSize);
            float top;
            float bottom;
            float left = 0f;
            float right = 0f;
            // Top and bottom go through TryGetVerticalOffset so that percentages resolve against
            // the container height. Left and right are read only as CssLengthValue and converted
            // with ToTwips.
            bool hasTop = TryGetVerticalOffset(style.GetPropertyCssValue("top"), box, out top);
            bool hasBottom = TryGetVerticalOffset(style.GetPropertyCssValue("bottom"), box, out bottom);
            bool hasLeft = false;
            bool hasRight = false;
            CssLengthValue leftValue = style.GetPropertyCssValue("left") as CssLengthValue;
            if (leftValue != null)
            {
                left = leftValue.ToTwips();
                hasLeft = true;
            }
            CssLengthValue rightValue = style.GetPropertyCssValue("right") as CssLengthValue;
            if (rightValue != null)
            {
                right = rightValue.ToTwips();
                hasRight = true;
            }
            // Right and bottom become left and top only when the parent is a LayoutBox2 with a
            // non-empty MaxSize, and only when the opposite edge is missing. With parent width
            // 10000, right 500 and box width 2000, left is 7500. Bottom is measured against the
            // parent's ChildSize height. When both edges are given, left or top wins. When neither
            // is given, the value stays 0.
            if (box.Parent is LayoutBox2 && !box.Parent.MaxSize.IsEmpty)
            {
                if (hasRight && !hasLeft)
                {
                    left = box.Parent.MaxSize.Width - right - box.Size.Width;
                }
                if (hasBottom && !hasTop)
                {
                    top = box.Parent.ChildSize.Height - bottom - box.Size.Height;
                }
            }
            // The box gets its computed location before EstablishPositionedBox hands it to the
            // context.
            box.Location = new PointF(left, top);
            context.EstablishPositionedBox(box);
            return true;
        }

        /// <summary>
        /// Yields 0 and false for anything that is not a CssLengthValue. A percentage is multiplied
        /// by the container's MaxSize height and then divided by 100, so 25% of 8000 gives 2000.
        /// Any other length is converted with ToTwips.
        /// </summary>
        private static bool TryGetVerticalOffset(ICssValue value, HtmlBox box, out float offset)
        {
            offset = 0f;
            CssLengthValue length = value as CssLengthValue;
            if (length == null)
            {
                return false;
            }
            CssNumericValue numeric = (CssNumericValue)value;
            if (numeric.PrimitiveType == CssPrimitiveType.Percentage)
            {
                offset = (float)(box.Container.MaxSize.Height * numeric.GetFloatValue(CssPrimitiveType.Percentage));
                offset /= 100f;
            }
            else
            {
                offset = length.ToTwips();
            }
            return true;
        }

        /// <summary>
        /// "none" returns early. "left", "right" and "both" set Clearance. Any other value, such as
        /// an empty string, leaves Clearance as it was but still reaches the float-clearance check.
        /// When the context asks for clearance and a line is open, that line is committed and a new
        /// one is requested for the box, replacing the caller's line.
        /// </summary>
        private static void ApplyClearance(ILineLayoutContext context, LayoutBox2 box, ICssStyleDeclaration style, ref LineBox line)
        {
            string clear = style.GetPropertyValue("clear");
            if ("none".Equals(clear, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }
            if ("left".Equals(clear, StringComparison.InvariantCultureIgnoreCase))
            {
                box.Clearance = Clearance.Left;
            }
            else if ("right".Equals(clear, StringComparison.InvariantCultureIgnoreCase))
            {
                box.Clearance = Clearance.Right;
            }
            else if ("both".Equals(clear, StringComparison.InvariantCultureIgnoreCase))
            {
                box.Clearance = Clearance.Both;
            }
            // The && means RequestFloatClearance is never called when line is null.
            if (line != null && context.RequestFloatClearance(box.Clearance))
            {
                context.CommitLineBox(line, true);
                line = context.RequestLineBox(box);
            }
        }

        /// <summary>
        /// Entry point for an inline formatting context. Lines that fill up inside
        /// LayoutInlineContent are committed with true, and the last open line is committed here
        /// with false.
        /// </summary>
        public static void LayoutInline(ILineLayoutContext context)
        {
            IEnumerator<LayoutBox2> enumerator = context.Children.GetEnumerator();
            LineBox line = LayoutInlineContent(context, null, enumerator);
            if (line != null)
            {
                context.CommitLineBox(line, false);
            }
        }

        /// <summary>
        /// Gives each in-flow child its own line box and stacks the children vertically. Each
        /// child's top is the bottom of the previous committed line, for example a line at Y 0 with
        /// height 400 puts the next child at 400. Location is set before Measure, and the line is
        /// committed before its position is read back.
        /// </summary>
        public static void LayoutBlock(ILineLayoutContext context)
        {
            LineBox line = null;
            IEnumerator enumerator = context.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            if (!hasNext)
            {
                return;
            }
            LayoutBox2 box = (LayoutBox2)enumerator.Current;
            float top = 0f;
            while (hasNext && box != null)
            {
                HtmlBox htmlBox = box as HtmlBox;
                if (htmlBox != null)
                {
                    ICssStyleDeclaration style = box.ComputedStyle();
                    // Here line is always null at this call, so only the box's Clearance property
                    // is set and no line is committed.
                    ApplyClearance(context, box, style, ref line);
                    // Floated and absolute or fixed HtmlBox children are handed to the context and
                    // do not advance top.
                    if (TryLayoutOutOfFlow(context, htmlBox, style))
                    {
                        hasNext = MoveNext(enumerator, out box);
                        continue;
                    }
                }
                box.Location = new PointF(0f, top);
                box.Measure(context.MaxSize);
                if (line == null)
                {
                    line = context.RequestLineBox(box);
                }
                line.AddBox(box);
                hasNext = MoveNext(enumerator, out box);
                context.CommitLineBox(line, false);
                top = line.Location.Y + line.Size.Height;
                line = null;
            }
        }

        /// <summary>
        /// Fixed table layout. Column widths come first from each column's CssWidth, then from
        /// first-row cells' SpecifiedWidth split evenly over their span, and then from whatever
        /// width is left. The return value is the larger of SpecifiedWidth and the column sum plus
        /// spacing. An empty table returns 0 and none of the columns are touched.
        /// </summary>
        public static float LayoutFixedTable(TableBox table)
        {
            if (table.Children.Count == 0)
            {
                return 0f;
            }
            float spacing = 0f;
            // Spacing is counted only when IsCollapsed is set, and then once more than the column
            // count. With 4 columns and spacing 60, totalSpacing is 300.
            if (table.BorderSpacing.IsCollapsed)
            {
                spacing = table.BorderSpacing.HorizontalSpacing;
            }
            float specifiedWidth = table.SpecifiedWidth;
            float totalSpacing = (table.Columns.Count + 1) * spacing;
            float remaining = specifiedWidth - totalSpacing;
            int unsizedColumns = table.Columns.Count;
            foreach (InlineBox2 column in table.Columns)
            {
                if (column.CssWidth > 0f)
                {
                    column.ContentWidth = column.CssWidth;
                    unsizedColumns--;
                    remaining -= column.ContentWidth;
                }
            }
            // Cells are attached to columns and horizontal borders resolved only when IsCollapsed
            // is false.
            if (!table.BorderSpacing.IsCollapsed)
            {
                AssignCellsToColumns(table);
            }

            int columnIndex = 0;
            BlockContainerBox firstRow = TableBox.FindFirstRow(table);
            if (firstRow != null)
            {
                foreach (TableCell2 cell in firstRow.Children)
                {
                    float cellWidth = cell.SpecifiedWidth;
                    float widthPerColumn = cellWidth / cell.ColumnSpan;
                    // A first-row cell sizes its columns only when its first spanned column has no
                    // width yet. A 4000-wide cell spanning 2 columns gives each of them 2000.
                    if (cellWidth > 0f && ((InlineBox2)table.Columns[columnIndex]).ContentWidth <= 0f)
                    {
                        for (int i = 0; i < cell.ColumnSpan; i++)
                        {
                            ((InlineBox2)table.Columns[columnIndex++]).ContentWidth = widthPerColumn;
                        }
                        unsizedColumns -= cell.ColumnSpan;
                        remaining -= cellWidth;
                    }
                    else
                    {
                        columnIndex += cell.ColumnSpan;
                    }
                }
            }

            if (unsizedColumns > 0)
            {
                // The leftover width is split evenly over the unsized columns. With 6000 left and
                // 2 unsized columns, each gets 3000, and the loop stops once all of them are
                // filled.
                if (remaining > 0f)
                {
                    float share = remaining / unsizedColumns;
                    foreach (InlineBox2 column in table.Columns)
                    {
                        if (!(column.ContentWidth > 0f))
                        {
                            column.ContentWidth = share;
                            unsizedColumns--;
                            if (unsizedColumns == 0)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // With no width left, each unsized column takes the minimum layout width of
                    // the first-row cell covering it. The loop finds that cell by adding up spans:
                    // with spans 1 and 2, column index 2 falls in the second cell.
                    foreach (InlineBox2 column in table.Columns)
                    {
                        if (column.ContentWidth <= 0f)
                        {
                            int index = table.Columns.IndexOf(column);
                            int lastColumn = -1;
                            foreach (TableCell2 cell in firstRow.Children)
                            {
                                lastColumn += cell.ColumnSpan;
                                if (index <= lastColumn)
                                {
                                    column.ContentWidth = cell.ComputeMinWidthLayout();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else if (remaining > 0f)
            {
                float share = remaining / (table.Columns.Count > 0 ? table.Columns.Count : 1);
                foreach (LayoutBox2 column in table.Columns)
                {
                    ((InlineBox2)column).ContentWidth += share;
                }
            }
            PositionCells(table);
            return Math.Max(specifiedWidth, table.Columns.Sum(column => ((InlineBox2)column).ContentWidth) + totalSpacing);
        }

        /// <summary>
        /// Walks a row group, recursing into nested groups and treating every other child as a row
        /// to position.
        /// </summary>
        private static void PositionBlockCells(BlockBox block, TableBox table)
        {
            IEnumerator enumerator = block.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            if (!hasNext)
            {
                return;
            }
            LayoutBox2 child = (LayoutBox2)enumerator.Current;
            while (hasNext && child != null)
            {
                if (child is BlockBox)
                {
                    PositionBlockCells(child as BlockBox, table);
                }
                else
                {
                    PositionRowCells(child as BlockContainerBox, table);
                }
                hasNext = MoveNext(enumerator, out child);
            }
        }

        /// <summary>
        /// Places one row's cells from left to right, or from right to left when the table's
        /// direction is rtl. Columns that a row span from an earlier row still occupies are
        /// skipped. The row's ContentHeight grows to fit the tallest per-row share of any cell. In
        /// rtl mode, x starts at SpecifiedWidth and moves left.
        /// </summary>
        private static void PositionRowCells(BlockContainerBox row, TableBox table)
        {
            IEnumerator enumerator = row.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            if (!hasNext)
            {
                return;
            }
            LayoutBox2 child = (LayoutBox2)enumerator.Current;
            int columnIndex = 0;
            float spacing = 0f;
            // When IsCollapsed is false, spacing stays 0. Each cell is then shifted right by its
            // column's BorderWidth, narrowed by it, and trimmed by the Spacing of its last spanned
            // column.
            bool separateBorders = table.BorderSpacing.IsCollapsed;
            if (separateBorders)
            {
                spacing = table.BorderSpacing.HorizontalSpacing;
            }
            string direction = table.ComputedStyle().GetPropertyValue("direction");
            bool leftToRight = !"rtl".Equals(direction, StringComparison.InvariantCultureIgnoreCase);
            float x = leftToRight ? spacing : table.SpecifiedWidth;

            while (hasNext && child != null && columnIndex < table.Columns.Count)
            {
                TableCell2 cell = child as TableCell2;
                InlineBox2 column = table.Columns[columnIndex] as InlineBox2;
                // Each skipped column uses up one row of a pending span, and the row is made at
                // least as tall as that span's per-row height, which is kept in PaddingBottom. The
                // loop never moves past the last column.
                while (column.LineCount > 0 && table.Columns.Count > columnIndex + 1)
                {
                    column.LineCount--;
                    columnIndex++;
                    if (leftToRight)
                    {
                        x += column.ContentWidth + spacing;
                    }
                    else
                    {
                        x -= column.ContentWidth + spacing;
                    }
                    if (column.PaddingBottom > row.ContentHeight)
                    {
                        row.ContentHeight = column.PaddingBottom;
                    }
                    column = table.Columns[columnIndex] as InlineBox2;
                }

                // The cell is offered its column width and the full table MaxSize height.
                SizeF cellSize = new SizeF(column.ContentWidth, table.MaxSize.Height);
                if (!separateBorders)
                {
                    cellSize.Width -= column.BorderWidth;
                    x += column.BorderWidth;
                }
                int span = cell.ColumnSpan;
                cell.ColumnIndex = columnIndex;
                cell.RowIndex = TableBox.GetRowIndex(table, row);
                // Each further spanned column adds its width plus spacing. Columns 2000 and 3000
                // wide with spacing 60 give 5060.
                for (; span > 1 && columnIndex < table.Columns.Count; span--)
                {
                    columnIndex++;
                    column = table.Columns[columnIndex] as InlineBox2;
                    cellSize.Width += column.ContentWidth + spacing;
                }
                float trailingSpacing = 0f;
                if (!separateBorders)
                {
                    cellSize.Width -= column.Spacing;
                    trailingSpacing = column.Spacing;
                }
                SizeF measured = child.Measure(cellSize);
                // A row-spanning cell's height is split evenly over its rows. A cell 1200 tall
                // spanning 3 rows makes this row at least 400 tall.
                if (measured.Height / cell.RowSpan > row.ContentHeight)
                {
                    row.ContentHeight = measured.Height / cell.RowSpan;
                }
                // In rtl mode x is moved left before the cell is placed. In ltr mode it is moved
                // right after, so in both modes x ends at the next cell's edge.
                if (!leftToRight)
                {
                    x -= cellSize.Width + spacing + trailingSpacing;
                }
                child.Location = new PointF(x, 0f);
                if (leftToRight)
                {
                    x += cellSize.Width + spacing + trailingSpacing;
                }
                // Counting back from the last spanned column, each column covered by the cell
                // records how many further rows it blocks and the per-row height, for the
                // following rows to use.
                if (cell.RowSpan > 1)
                {
                    for (int i = columnIndex; i > columnIndex - cell.ColumnSpan; i--)
                    {
                        column = table.Columns[i] as InlineBox2;
                        column.LineCount = cell.RowSpan - 1;
                        column.PaddingBottom = measured.Height / cell.RowSpan;
                    }
                }
                columnIndex++;
                hasNext = MoveNext(enumerator, out child);
            }
            // Columns this row did not reach still count down their pending spans.
            ReleaseRemainingRowSpans(table, columnIndex);
        }

        /// <summary>
        /// Decrements LineCount on every column from columnIndex to the end, so a row span over
        /// trailing columns keeps counting down even when a row has fewer cells.
        /// </summary>
        private static void ReleaseRemainingRowSpans(TableBox table, int columnIndex)
        {
            for (; columnIndex < table.Columns.Count; columnIndex++)
            {
                InlineBox2 column = table.Columns[columnIndex] as InlineBox2;
                if (column.LineCount > 0)
                {
                    column.LineCount--;
                }
            }
        }

        /// <summary>
        /// Finds the nearest explicit style width, looking at the table and then its containers in
        /// turn. When the column widths read through getWidth add up to more than that width, they
        /// are scaled down in proportion. Every column after the first is kept at least as wide as
        /// spacing, and no column goes below its MinimumContentWidth. The delegates let the same
        /// scaling apply to the minimum, maximum and Baseline2 widths.
        /// </summary>
        private static void ScaleColumnWidths(TableBox table, Func<InlineBox2, float> getWidth, Action<InlineBox2, float> setWidth)
        {
            float? styleWidth = null;
            for (LayoutBox2 box = table; box != null; box = box.Container as LayoutBox2)
            {
                styleWidth = box.GetStyleWidthInTwips();
                if (styleWidth.HasValue)
                {
                    break;
                }
            }
            if (!styleWidth.HasValue)
            {
                return;
            }
            float total = 0f;
            foreach (InlineBox2 column in table.Columns)
            {
                total += getWidth(column);
            }
            // Nothing changes when the style width already fits, or when the total is zero, which
            // also keeps the scale factor from dividing by zero.
            if (styleWidth.Value >= total || total == 0f)
            {
                return;
            }
            float spacing = 0f;
            if (table.BorderSpacing.IsCollapsed && table.SpecifiedWidth > 0f)
            {
                spacing = table.BorderSpacing.HorizontalSpacing;
            }
            bool first = true;
            float totalSpacing = (table.Columns.Count + 1) * spacing;
            foreach (InlineBox2 column in table.Columns)
            {
                float width = getWidth(column);
                // With style width 6000, no spacing and two columns of 4000, the factor is 0.75
                // and each column becomes 3000 unless its minimum is larger.
                width *= (styleWidth.Value - totalSpacing) / total;
                if (!first)
                {
                    width = Math.Max(width, spacing);
                }
                if (width < column.MinimumContentWidth)
                {
                    width = column.MinimumContentWidth;
                }
                setWidth(column, width);
                first = false;
            }
        }

        /// <summary>
        /// Automatic table layout, run in this order: reset the column scratch values, attach cells
        /// when IsCollapsed is false, measure cell minimum and maximum widths, scale them to any
        /// style width, add them up, distribute a specified or available width, then position the
        /// cells.
        /// </summary>
        public static float LayoutAutomaticTable(TableBox table)
        {
            if (table.Children.Count == 0)
            {
                return 0f;
            }
            // LineCount is cleared because earlier passes leave row-span counters behind.
            // PaddingTop (minimum) and ContentWidthLimit (maximum) start at no less than the
            // column's CssWidth.
            foreach (InlineBox2 column in table.Columns)
            {
                column.LineCount = 0;
                column.ContentWidthLimit = Math.Max(column.CssWidth, column.ContentWidthLimit);
                column.PaddingTop = Math.Max(column.CssWidth, column.PaddingTop);
            }
            bool resolveBorders = !table.BorderSpacing.IsCollapsed;
            if (resolveBorders)
            {
                AssignCellsToColumns(table);
            }
            ComputeColumnWidths(table);
            ScaleColumnWidths(table, column => column.PaddingTop, (column, width) => column.PaddingTop = width);
            ScaleColumnWidths(table, column => column.ContentWidthLimit, (column, width) => column.ContentWidthLimit = width);
            ScaleColumnWidths(table, column => column.Baseline2, (column, width) => column.Baseline2 = width);

            float spacing = 0f;
            if (!resolveBorders)
            {
                spacing = table.BorderSpacing.HorizontalSpacing;
            }
            float totalSpacing = (table.Columns.Count + 1) * spacing;
            // Both totals start with the spacing. When IsCollapsed is false, the first column's
            // BorderWidth and the last column's Spacing are taken off, matching how
            // PositionRowCells trims cells.
            float minWidth = totalSpacing;
            float maxWidth = minWidth;
            bool first = true;
            InlineBox2 lastColumn = null;
            foreach (InlineBox2 column in table.Columns)
            {
                lastColumn = column;
                minWidth += column.PaddingTop;
                maxWidth += column.ContentWidthLimit;
                if (resolveBorders & first)
                {
                    minWidth -= column.BorderWidth;
                    maxWidth -= column.BorderWidth;
                }
                first = false;
            }
            if (resolveBorders && lastColumn != null)
            {
                minWidth -= lastColumn.Spacing;
                maxWidth -= lastColumn.Spacing;
            }
            // A negative SpecifiedWidth takes the available-width path.
            float width = table.SpecifiedWidth;
            if (width >= 0f)
            {
                width = DistributeSpecifiedWidth(table, totalSpacing, minWidth, maxWidth, width);
            }
            else
            {
                width = DistributeAvailableWidth(table, minWidth, maxWidth);
            }
            // Row-span counters are cleared again so that PositionCells starts from a clean state.
            foreach (LayoutBox2 column in table.Columns)
            {
                ((InlineBox2)column).LineCount = 0;
            }
            PositionCells(table);
            return width;
        }

        /// <summary>
        /// Attaches every cell to the Children of its starting column, walking row groups
        /// recursively, and then resolves horizontal borders on the table.
        /// </summary>
        private static void AssignCellsToColumns(TableBox table)
        {
            IEnumerator enumerator = table.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            LayoutBox2 child = (LayoutBox2)enumerator.Current;
            while (hasNext && child != null)
            {
                if (child is BlockBox)
                {
                    AssignBlockCells(child as BlockBox, table);
                }
                else
                {
                    AssignRowCells(child as BlockContainerBox, table);
                }
                hasNext = MoveNext(enumerator, out child);
            }
            table.ResolveHorizontalBorders();
        }

        /// <summary>
        /// Single-span cells are measured row by row first. Then the extra width that multi-column
        /// cells need is added to the minimum and maximum of each spanned column that is not
        /// IsBroken.
        /// </summary>
        private static void ComputeColumnWidths(TableBox table)
        {
            IEnumerator enumerator = table.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            LayoutBox2 child = (LayoutBox2)enumerator.Current;
            while (hasNext && child != null)
            {
                if (child is BlockBox)
                {
                    MeasureBlockCells(child as BlockBox, table);
                }
                else
                {
                    MeasureRowCells(child as BlockContainerBox, table);
                }
                hasNext = MoveNext(enumerator, out child);
            }
            IList<LayoutBox2> children = table.Children;
            IList<LayoutBox2> columns = table.Columns;
            TableBorderSpacing borderSpacing = table.BorderSpacing;
            foreach (KeyValuePair<int, ValueTuple<float, float>> entry in CollectSpanningCellWidths(children, columns, borderSpacing.HorizontalSpacing, null))
            {
                InlineBox2 column = table.Columns[entry.Key] as InlineBox2;
                if (!column.IsBroken)
                {
                    column.PaddingTop += entry.Value.Item1;
                    column.ContentWidthLimit += entry.Value.Item2;
                }
            }
        }

        /// <summary>
        /// Positions the cells of every row, recursing into row groups. Row-span counters carry
        /// over from row to row within the one walk.
        /// </summary>
        private static void PositionCells(TableBox table)
        {
            IEnumerator enumerator = table.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            LayoutBox2 child = (LayoutBox2)enumerator.Current;
            while (hasNext && child != null)
            {
                if (child is BlockBox)
                {
                    PositionBlockCells(child as BlockBox, table);
                }
                else
                {
                    PositionRowCells(child as BlockContainerBox, table);
                }
                hasNext = MoveNext(enumerator, out child);
            }
        }

        /// <summary>
        /// Chooses how to size columns for a specified width. At or below the minimum total, every
        /// column takes its minimum. At or above the maximum total, the columns are expanded. In
        /// between, the width is shared.
        /// </summary>
        private static float DistributeSpecifiedWidth(TableBox table, float totalSpacing, float minWidth, float maxWidth, float width)
        {
            if (width <= minWidth)
            {
                width = minWidth;
                foreach (InlineBox2 column in table.Columns)
                {
                    column.ContentWidth = column.PaddingTop;
                    if (!table.BorderSpacing.IsCollapsed)
                    {
                        // In this path, with IsCollapsed false, BorderWidth and Spacing are taken
                        // off each column.
                        column.ContentWidth -= column.BorderWidth + column.Spacing;
                    }
                }
            }
            else if (width >= maxWidth)
            {
                width = ExpandToMaximumWidths(table, totalSpacing, maxWidth, width);
            }
            else
            {
                DistributeBetweenMinAndMax(table, minWidth, width);
            }
            return width;
        }

        /// <summary>
        /// Sets every column to its maximum width. When the table has a specified width that leaves
        /// room beyond the spacing, the columns are then scaled up together. With width 12000, no
        /// spacing and maxima 3000 and 5000, the ratio is 1.5, giving 4500 and 7500, and nothing is
        /// left for DistributeExtraWidth. Returns maxWidth when no scaling happens.
        /// </summary>
        private static float ExpandToMaximumWidths(TableBox table, float totalSpacing, float maxWidth, float width)
        {
            foreach (InlineBox2 column in table.Columns)
            {
                column.ContentWidth = column.ContentWidthLimit;
                if (!table.BorderSpacing.IsCollapsed)
                {
                    column.ContentWidth -= column.BorderWidth + column.Spacing;
                }
            }
            if (!table.HasSpecifiedWidth || maxWidth <= totalSpacing || width <= totalSpacing)
            {
                return maxWidth;
            }
            float extra = width - totalSpacing;
            float ratio = extra / (maxWidth - totalSpacing);
            if (ratio <= 1f)
            {
                return maxWidth;
            }
            foreach (InlineBox2 column in table.Columns)
            {
                column.ContentWidth *= ratio;
                extra -= column.ContentWidth;
            }
            DistributeExtraWidth(table, extra);
            return width;
        }

        /// <summary>
        /// Splits any positive leftover evenly among the columns that are not IsBroken.
        /// </summary>
        private static void DistributeExtraWidth(TableBox table, float extra)
        {
            if (table.Columns.Count <= 0 || extra <= 0f)
            {
                return;
            }
            float share = extra / table.Columns.Count(column => !((InlineBox2)column).IsBroken);
            foreach (InlineBox2 column in table.Columns)
            {
                if (!column.IsBroken)
                {
                    column.ContentWidth += share;
                }
            }
        }

        /// <summary>
        /// First pass: each column not marked IsBroken gets its minimum plus an even share of width
        /// - minWidth, capped at its maximum. IsBroken columns take Baseline2. Second pass:
        /// whatever is left goes, in column order, to each column until it reaches its maximum.
        /// With minima 1000 and 3000, maxima 1500 and 6000, and width 6000, the share is 1000.
        /// Column A gets 1500 and column B gets 4000, and the remaining 500 goes to B, making 4500.
        /// </summary>
        private static void DistributeBetweenMinAndMax(TableBox table, float minWidth, float width)
        {
            float remaining = width - minWidth;
            if (table.Columns.Count > 0)
            {
                float share = remaining / table.Columns.Count;
                foreach (InlineBox2 column in table.Columns)
                {
                    if (column.IsBroken)
                    {
                        column.ContentWidth = column.Baseline2;
                        remaining -= column.Baseline2 - column.PaddingTop;
                    }
                    else
                    {
                        float borders = 0f;
                        if (!table.BorderSpacing.IsCollapsed)
                        {
                            borders = column.BorderWidth + column.Spacing;
                        }
                        if (column.ContentWidthLimit - column.PaddingTop <= share)
                        {
                            column.ContentWidth = column.ContentWidthLimit + borders;
                            remaining -= column.ContentWidthLimit - column.PaddingTop;
                        }
                        else
                        {
                            column.ContentWidth = column.PaddingTop + share + borders;
                            remaining -= share;
                        }
                    }
                }
            }
            if (remaining > 0f)
            {
                foreach (InlineBox2 column in table.Columns)
                {
                    if (!column.IsBroken)
                    {
                        float borders = 0f;
                        if (!table.BorderSpacing.IsCollapsed)
                        {
                            borders = column.BorderWidth + column.Spacing;
                        }
                        if (column.ContentWidthLimit - column.ContentWidth <= remaining)
                        {
                            remaining -= column.ContentWidthLimit - column.ContentWidth;
                            column.ContentWidth = column.ContentWidthLimit + borders;
                        }
                        else
                        {
                            column.ContentWidth = column.ContentWidth + remaining + borders;
                            remaining = 0f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like DistributeSpecifiedWidth, but it starts from the table's AvailableWidth, and at
        /// either end it adds BorderWidth and Spacing to each column rather than subtracting them.
        /// </summary>
        private static float DistributeAvailableWidth(TableBox table, float minWidth, float maxWidth)
        {
            float width = table.AvailableWidth;
            if (width <= minWidth)
            {
                width = minWidth;
                foreach (InlineBox2 column in table.Columns)
                {
                    column.ContentWidth = column.PaddingTop;
                    if (!table.BorderSpacing.IsCollapsed)
                    {
                        column.ContentWidth += column.BorderWidth + column.Spacing;
                    }
                }
            }
            else if (width >= maxWidth)
            {
                // The table is never made wider than the sum of the column maxima in this path.
                width = maxWidth;
                foreach (InlineBox2 column in table.Columns)
                {
                    column.ContentWidth = column.ContentWidthLimit;
                    if (!table.BorderSpacing.IsCollapsed)
                    {
                        column.ContentWidth += column.BorderWidth + column.Spacing;
                    }
                }
            }
            else
            {
                DistributeBetweenMinAndMax(table, minWidth, width);
            }
            return width;
        }

        /// <summary>
        /// Walks a row group, recursing into nested groups and treating every other child as a row
        /// to measure.
        /// </summary>
        private static void MeasureBlockCells(BlockBox block, TableBox table)
        {
            if (block.Children.Count == 0)
            {
                return;
            }
            IEnumerator enumerator = block.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            LayoutBox2 child = (LayoutBox2)enumerator.Current;
            while (hasNext && child != null)
            {
                if (child is BlockBox)
                {
                    MeasureBlockCells(child as BlockBox, table);
                }
                else
                {
                    MeasureRowCells(child as BlockContainerBox, table);
                }
                hasNext = MoveNext(enumerator, out child);
            }
        }

        /// <summary>
        /// Gathers width figures from one row's single-span cells. PaddingTop keeps the largest
        /// minimum content width, ContentWidthLimit the largest maximum, and SetMinimumWidth the
        /// largest minimum layout width. Multi-column cells are only counted past here, and their
        /// widths are handled later by CollectSpanningCellWidths, but they still reserve their
        /// columns for any row span.
        /// </summary>
        private static void MeasureRowCells(BlockContainerBox row, TableBox table)
        {
            if (row.Children.Count == 0)
            {
                return;
            }
            IEnumerator enumerator = row.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            LayoutBox2 child = (LayoutBox2)enumerator.Current;
            int columnIndex = 0;
            while (hasNext && child != null && columnIndex < table.Columns.Count)
            {
                TableCell2 cell = (TableCell2)child;
                InlineBox2 column = table.Columns[columnIndex] as InlineBox2;
                while (column.LineCount > 0 && table.Columns.Count > columnIndex + 1)
                {
                    column.LineCount--;
                    columnIndex++;
                    column = table.Columns[columnIndex] as InlineBox2;
                }
                cell.ColumnIndex = columnIndex;
                int span = cell.ColumnSpan;
                if (span > 1)
                {
                    if (cell.RowSpan > 1)
                    {
                        for (int i = columnIndex; i < columnIndex + span; i++)
                        {
                            column = table.Columns[i] as InlineBox2;
                            column.LineCount = cell.RowSpan - 1;
                        }
                    }
                    columnIndex += span;
                }
                else
                {
                    float minLayoutWidth = cell.ComputeMinWidthLayout();
                    float minContentWidth = cell.ComputeMinimumContentWidth();
                    float maxContentWidth = cell.ComputeMaximumContentWidth();
                    column.PaddingTop = Math.Max(minContentWidth, column.PaddingTop);
                    column.ContentWidthLimit = Math.Max(maxContentWidth, column.ContentWidthLimit);
                    column.SetMinimumWidth(Math.Max(minLayoutWidth, column.MinimumContentWidth));
                    if (cell.RowSpan > 1)
                    {
                        column.LineCount = cell.RowSpan - 1;
                    }
                    // The first cell with a SpecifiedWidth marks its column IsBroken and stores
                    // that cell's minimum content width in Baseline2. Later cells in the same
                    // column do not change it.
                    if (!column.IsBroken && cell.SpecifiedWidth > 0f)
                    {
                        column.IsBroken = true;
                        column.Baseline2 = minContentWidth;
                    }
                    columnIndex++;
                }
                hasNext = MoveNext(enumerator, out child);
            }
            ReleaseRemainingRowSpans(table, columnIndex);
        }

        /// <summary>
        /// Builds a map from column index to the extra (minimum, maximum) width that multi-column
        /// cells need, recursing through row groups and rows with a single shared dictionary. When
        /// several cells cover the same column, the largest positive extra on each side is kept.
        /// Zero or negative extras are never stored.
        /// </summary>
        private static Dictionary<int, ValueTuple<float, float>> CollectSpanningCellWidths(IList<LayoutBox2> children, IList<LayoutBox2> columns, float spacing, Dictionary<int, ValueTuple<float, float>> widths = null)
        {
            if (widths == null)
            {
                widths = new Dictionary<int, ValueTuple<float, float>>();
            }
            foreach (LayoutBox2 child in children)
            {
                if (child is BlockBox || child is BlockContainerBox)
                {
                    widths = CollectSpanningCellWidths(child.Children, columns, spacing, widths);
                    continue;
                }
                TableCell2 cell = child as TableCell2;
                if (cell == null || cell.ColumnSpan == 1)
                {
                    continue;
                }
                ValueTuple<float, float> extra = GetSpanningCellExtraWidth(cell, columns, spacing);
                float minExtra = extra.Item1;
                float maxExtra = extra.Item2;
                if (!(minExtra <= 0f) || !(maxExtra <= 0f))
                {
                    for (int i = cell.ColumnIndex; i < cell.ColumnIndex + cell.ColumnSpan; i++)
                    {
                        ValueTuple<float, float> current;
                        if (!widths.TryGetValue(i, out current))
                        {
                            current = new ValueTuple<float, float>(0f, 0f);
                        }
                        if (minExtra > 0f)
                        {
                            current.Item1 = Math.Max(minExtra, current.Item1);
                        }
                        if (maxExtra > 0f)
                        {
                            current.Item2 = Math.Max(maxExtra, current.Item2);
                        }
                        if (minExtra > 0f || maxExtra > 0f)
                        {
                            widths[i] = current;
                        }
                    }
                }
            }
            return widths;
        }

        /// <summary>
        /// Works out how far a spanning cell's minimum and maximum widths go beyond those of the
        /// columns it covers, and splits the excess over the columns that are not IsBroken. A cell
        /// with minimum 5000 over unbroken columns of 1500 and 2000, with no spacing, needs 1500
        /// more, so 750 per column. A positive SpecifiedWidth is used as the maximum and as a floor
        /// for the minimum.
        /// </summary>
        private static ValueTuple<float, float> GetSpanningCellExtraWidth(TableCell2 cell, IList<LayoutBox2> columns, float spacing)
        {
            bool resolveBorders = !cell.ParentTable.BorderSpacing.IsCollapsed;
            float specifiedWidth = Math.Max(0f, cell.SpecifiedWidth);
            float minExtra = Math.Max(specifiedWidth, cell.ComputeMinimumContentWidth());
            float maxExtra = specifiedWidth > 0f ? specifiedWidth : cell.ComputeMaximumContentWidth();
            int flexibleColumns = 0;
            // The loop stops early once neither extra is positive any more, so later columns are
            // not counted.
            for (int i = cell.ColumnIndex; i < cell.ColumnIndex + cell.ColumnSpan && (minExtra > 0f || maxExtra > 0f); i++)
            {
                InlineBox2 column = columns[i] as InlineBox2;
                minExtra -= column.PaddingTop;
                maxExtra -= column.ContentWidthLimit;
                // Spacing between columns is taken off only from the second flexible column
                // onward, and only when IsCollapsed is set.
                if (!resolveBorders && spacing > 0f && flexibleColumns > 0)
                {
                    minExtra -= spacing;
                    maxExtra -= spacing;
                }
                if (resolveBorders)
                {
                    if (i > cell.ColumnIndex)
                    {
                        minExtra -= column.BorderWidth;
                        maxExtra -= column.BorderWidth;
                    }
                    if (i < cell.ColumnIndex + cell.ColumnSpan - 1)
                    {
                        minExtra -= column.Spacing;
                        maxExtra -= column.Spacing;
                    }
                }
                if (!column.IsBroken)
                {
                    flexibleColumns++;
                }
            }
            // When every spanned column is IsBroken, there is nothing to share out and no extra is
            // reported.
            if (flexibleColumns == 0)
            {
                return new ValueTuple<float, float>(0f, 0f);
            }
            if (minExtra > 0f)
            {
                minExtra /= flexibleColumns;
            }
            if (maxExtra > 0f)
            {
                maxExtra /= flexibleColumns;
            }
            return new ValueTuple<float, float>(minExtra, maxExtra);
        }

        /// <summary>
        /// Walks a row group, recursing into nested groups and treating every other child as a row
        /// whose cells get attached.
        /// </summary>
        private static void AssignBlockCells(BlockBox block, TableBox table)
        {
            if (block.Children.Count == 0)
            {
                return;
            }
            IEnumerator enumerator = block.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            LayoutBox2 child = (LayoutBox2)enumerator.Current;
            while (hasNext && child != null)
            {
                if (child is BlockBox)
                {
                    AssignBlockCells(child as BlockBox, table);
                }
                else
                {
                    AssignRowCells(child as BlockContainerBox, table);
                }
                hasNext = MoveNext(enumerator, out child);
            }
        }

        /// <summary>
        /// Attaches each cell of one row to the column it starts in and records its column and row
        /// index. Columns still held by a row span from above are skipped, and the same LineCount
        /// counters used elsewhere reserve columns for this row's spans.
        /// </summary>
        private static void AssignRowCells(BlockContainerBox row, TableBox table)
        {
            IEnumerator enumerator = row.Children.GetEnumerator();
            bool hasNext = enumerator.MoveNext();
            if (!hasNext)
            {
                return;
            }
            LayoutBox2 child = (LayoutBox2)enumerator.Current;
            int columnIndex = 0;
            int rowIndex = TableBox.GetRowIndex(table, row);
            while (hasNext && child != null && columnIndex < table.Columns.Count)
            {
                InlineBox2 column = table.Columns[columnIndex] as InlineBox2;
                while (column.LineCount > 0 && table.Columns.Count > columnIndex + 1)
                {
                    column.LineCount--;
                    columnIndex++;
                    column = table.Columns[columnIndex] as InlineBox2;
                }
                column.Children.Add(child);
                TableCell2 cell = (TableCell2)child;
                cell.ColumnIndex = columnIndex;
                cell.RowIndex = rowIndex;
                int span = cell.ColumnSpan;
                // A row span reserves the starting column and every further spanned column for the
                // next RowSpan - 1 rows.
                if (cell.RowSpan > 1)
                {
                    column.LineCount = cell.RowSpan - 1;
                }
                for (int remainingSpan = span; remainingSpan > 1; remainingSpan--)
                {
                    columnIndex++;
                    column = table.Columns[columnIndex] as InlineBox2;
                    if (cell.RowSpan > 1)
                    {
                        column.LineCount = cell.RowSpan - 1;
                    }
                }
                columnIndex++;
                hasNext = MoveNext(enumerator, out child);
            }
            ReleaseRemainingRowSpans(table, columnIndex);
        }

        /// <summary>
        /// Sets the box and all its descendants to All. Any box already at Complete keeps that
        /// status.
        /// </summary>
        private static void MarkLaidOut(LayoutBox box)
        {
            if (box.Status != BoxLayoutStatus.Complete)
            {
                box.Status = BoxLayoutStatus.All;
            }
            if (box.HasChildren)
            {
                foreach (LayoutBox child in box.Children)
                {
                    MarkLaidOut(child);
                }
            }
        }

        /// <summary>
        /// Sets offset.Y to minus the box's absolute Y, found by adding its own Y and the Y of each
        /// container, so the box's top lines up with the page top. A box at Y 200 inside a
        /// container at Y 1000 gives -1200. X is left alone.
        /// </summary>
        private static void AdjustOffsetToBox(LayoutBox2 box, ref PointF offset)
        {
            offset.Y = -box.Location.Y;
            for (LayoutBox2 container = box.Container as LayoutBox2; container != null; container = container.Container as LayoutBox2)
            {
                offset.Y = offset.Y - container.Location.Y;
            }
        }

        /// <summary>
        /// Decides how much of a box fits on the current page and returns Hard, Soft or None. It
        /// records each box's progress in layoutBox's Status and EndIndex and widens size and
        /// extent. The rules object supplies geometry and break settings, and layoutBox is the
        /// status tree walked alongside it. The page window in content space runs from -offset.Y to
        /// -offset.Y + pageSize.Height.
        /// </summary>
        private static BreakType DetermineBreak(IPageBreakRules rules, SizeF pageSize, ref LayoutStatus status, ref PointF offset, ref SizeF size, LayoutBox layoutBox, ref PointF extent)
        {
            // A box already finished on an earlier page takes no space here.
            if (layoutBox.Status == BoxLayoutStatus.Complete)
            {
                return BreakType.None;
            }
            ILineLayoutContext lineContext = rules as ILineLayoutContext;
            PointF location = GetAbsoluteLocation(rules as LayoutBox2);
            LayoutBox2 box = rules as LayoutBox2;
            bool firstOnPage = false;
            // When nothing is on the page yet, the page is moved to start at this box, and the
            // orphan check below is turned off.
            if ((status & LayoutStatus.SomeContent) == 0)
            {
                firstOnPage = true;
                AdjustOffsetToBox(box, ref offset);
            }
            // A forced break before the box applies only when the page already holds something.
            if ((status & LayoutStatus.SomeContent) != 0 && rules != null && rules.PageBreakBefore == PageBreak.Always)
            {
                return BreakType.Hard;
            }
            SizeF boxSize = box.Size;
            bool hasLaidOutContent = HasLaidOutContent(layoutBox);
            // When nothing of the box is laid out yet, the horizontal extent is clipped to the
            // right edge of the page window.
            if (!hasLaidOutContent)
            {
                if (FloatComparer.IsLessOrEqual(location.X + boxSize.Width, -offset.X + pageSize.Width))
                {
                    extent.X = Math.Max(extent.X, location.X + boxSize.Width + offset.X);
                }
                else
                {
                    extent.X = -offset.X + pageSize.Width;
                }
            }
            if (FloatComparer.IsLessOrEqual(location.Y + boxSize.Height, -offset.Y + pageSize.Height))
            {
                extent.Y = Math.Max(extent.Y, location.Y + boxSize.Height + offset.Y);
            }
            if (!hasLaidOutContent)
            {
                // A box that fits entirely and may not overflow is marked laid out as a whole.
                // After that, only a forced break after it can change the result.
                if ((rules == null || !rules.ContentCanOverflow) && FloatComparer.IsLessOrEqual(location.Y + boxSize.Height, -offset.Y + pageSize.Height))
                {
                    MarkLaidOut(layoutBox);
                    status = status | LayoutStatus.SomeContent;
                    size.Width = Math.Max(size.Width, location.X + boxSize.Width + offset.X);
                    size.Height = Math.Max(size.Height, location.Y + boxSize.Height + offset.Y);
                    extent.Y = Math.Max(extent.Y, location.Y + boxSize.Height + offset.Y);
                    if (rules != null && rules.PageBreakAfter == PageBreak.Always)
                    {
                        return BreakType.Hard;
                    }
                    return BreakType.None;
                }
                // A box whose top lies below the page is deferred entirely.
                if (!FloatComparer.IsLessOrEqual(location.Y, -offset.Y + pageSize.Height))
                {
                    layoutBox.Status = BoxLayoutStatus.None;
                    return BreakType.Soft;
                }
            }

            int childIndex = 0;
            int startIndex = layoutBox.StartIndex;
            bool hasContent = false;
            bool allComplete = true;
            int orphans = 0;
            int widows = 0;
            int linesPlaced = 0;
            bool avoidBreakInside = false;
            if (rules != null)
            {
                orphans = rules.OrphanMinimum;
                widows = rules.WidowMinimum;
                avoidBreakInside &= rules.PageBreakInside == PageBreak.Avoid;
            }
            bool forcedBreak = false;
            // For a BlockBox, each row's MaxLineIndex is recorded so AdjustRowSpanStatus can later
            // find the spans that cross the break.
            int[] rowSpans = rules is BlockBox ? new int[rules.SortedChildren.Count] : null;
            for (int i = 0; i < rules.SortedChildren.Count; i++)
            {
                LayoutBox2 child = rules.SortedChildren[i];
                if (rowSpans != null)
                {
                    rowSpans[i] = ((BlockContainerBox)child).MaxLineIndex;
                }
                IPageBreakRules childRules = child as IPageBreakRules;
                // Children that have sorted children of their own recurse. They are paired with
                // layoutBox.Children through childIndex, which advances only for such children.
                if (childRules != null && childRules.SortedChildren.Count > 0)
                {
                    if (childIndex < layoutBox.Children.Count && layoutBox.Children[childIndex].Status != BoxLayoutStatus.Complete)
                    {
                        BreakType childBreak = DetermineBreak(childRules, pageSize, ref status, ref offset, ref size, layoutBox.Children[childIndex], ref extent);
                        size.Width = Math.Max(size.Width, location.X + boxSize.Width + offset.X);
                        if (childBreak == BreakType.None)
                        {
                            size.Height = Math.Max(size.Height, location.Y + boxSize.Height + offset.Y);
                        }
                        else
                        {
                            size.Height = Math.Max(size.Height, location.Y + size.Height + offset.Y);
                        }
                        if (childBreak == BreakType.Soft)
                        {
                            allComplete = false;
                        }
                        else if (childBreak == BreakType.None)
                        {
                            hasContent = true;
                            layoutBox.EndIndex = Math.Max(layoutBox.EndIndex, i);
                            if (FloatComparer.IsLessOrEqual(location.Y + child.Location.Y + child.Size.Height, -offset.Y + pageSize.Height))
                            {
                                extent.Y = Math.Max(extent.Y, location.Y + child.Location.Y + child.Size.Height + offset.Y);
                            }
                        }
                        else
                        {
                            // A Hard break from a child works out this box's status from its
                            // children. The loop then goes on, but the method returns Hard
                            // afterwards.
                            allComplete = !layoutBox.Children.Any(item => item.Status == BoxLayoutStatus.None || item.Status == BoxLayoutStatus.Some);
                            hasContent = layoutBox.Children.Any(item => item.Status != BoxLayoutStatus.None);
                            layoutBox.EndIndex = Math.Max(layoutBox.EndIndex, i);
                            layoutBox.Status = allComplete ? BoxLayoutStatus.All : hasContent ? BoxLayoutStatus.Some : BoxLayoutStatus.None;
                            forcedBreak = true;
                        }
                    }
                    childIndex++;
                }
                else if (avoidBreakInside)
                {
                    allComplete = false;
                }
                else if (i >= startIndex)
                {
                    // Once max(widows, linesPlaced) reaches the line count and the whole box fits,
                    // the loop stops. If the box does not fit, it is marked incomplete and the
                    // lines are still tried one by one.
                    if (lineContext != null && Math.Max(widows, linesPlaced) >= lineContext.Lines.Count)
                    {
                        if (FloatComparer.IsLessOrEqual(location.Y + boxSize.Height, -offset.Y + pageSize.Height))
                        {
                            break;
                        }
                        allComplete = false;
                    }
                    if ((status & LayoutStatus.SomeContent) == 0)
                    {
                        AdjustOffsetToBox(child, ref offset);
                    }
                    boxSize = child.Size;
                    // A line that fits, or that ForceToSplit says must be split, is placed. It
                    // extends size, sets EndIndex to this line and marks the box Some.
                    if (FloatComparer.IsLessOrEqual(location.Y + (child.Location.Y + boxSize.Height), -offset.Y + pageSize.Height) || child.ForceToSplit(pageSize.Height))
                    {
                        status = status | LayoutStatus.SomeContent;
                        size.Width = Math.Max(size.Width, location.X + boxSize.Width + offset.X);
                        size.Height = Math.Max(size.Height, location.Y + (child.Location.Y + boxSize.Height) + offset.Y);
                        if (hasContent && FloatComparer.IsLessOrEqual(location.Y + child.Location.Y + child.Size.Height, -offset.Y + pageSize.Height))
                        {
                            extent.Y = Math.Max(extent.Y, location.Y + child.Location.Y + child.Size.Height + offset.Y);
                        }
                        layoutBox.Status = BoxLayoutStatus.Some;
                        layoutBox.EndIndex = i;
                        hasContent = true;
                        linesPlaced++;
                    }
                    else
                    {
                        allComplete = false;
                        // If a line does not fit before the orphan minimum is reached, and this is
                        // not the first content on the page, the whole box goes to the next page.
                        // With OrphanMinimum 2 and one line placed, EndIndex becomes -1 and Status
                        // becomes None.
                        if (linesPlaced < orphans && !firstOnPage)
                        {
                            layoutBox.EndIndex = -1;
                            layoutBox.Status = BoxLayoutStatus.None;
                            break;
                        }
                    }
                }
            }
            if (forcedBreak)
            {
                return BreakType.Hard;
            }
            if (rowSpans != null)
            {
                AdjustRowSpanStatus(rules, layoutBox, rowSpans);
            }
            if (layoutBox.HasChildren)
            {
                // When status children exist, the box's final status comes from them: All when
                // none is None or Some, otherwise Some if any child has content.
                allComplete = !layoutBox.Children.Any(item => item.Status == BoxLayoutStatus.None || item.Status == BoxLayoutStatus.Some);
                if (!allComplete)
                {
                    hasContent = layoutBox.Children.Any(item => item.Status != BoxLayoutStatus.None);
                }
            }
            layoutBox.Status = allComplete ? BoxLayoutStatus.All : hasContent ? BoxLayoutStatus.Some : BoxLayoutStatus.None;
            // An incomplete box gives a Soft break, or a Hard one when avoidBreakInside is set.
            if (layoutBox.Status != BoxLayoutStatus.All)
            {
                if (!avoidBreakInside)
                {
                    return BreakType.Soft;
                }
                return BreakType.Hard;
            }
            return BreakType.None;
        }

        /// <summary>
        /// Finds the first row not yet Complete. When it has rows before it, earlier rows whose
        /// span (from rowSpans) reaches into it are set to All: their spanning cells become All
        /// with Complete contents and their other cells become Complete. Earlier rows without such
        /// a span become Complete. Cells of the pending row that were already Complete are reset to
        /// All, with their contents Complete.
        /// </summary>
        private static void AdjustRowSpanStatus(IPageBreakRules rules, LayoutBox layoutBox, int[] rowSpans)
        {
            LayoutBox pendingRow = layoutBox.Children.FirstOrDefault(item => item.Status != BoxLayoutStatus.Complete);
            if (pendingRow == null)
            {
                return;
            }
            int pendingIndex = layoutBox.Children.IndexOf(pendingRow);
            if (pendingIndex <= 0)
            {
                return;
            }
            for (int i = 0; i < pendingRow.Children.Count; i++)
            {
                LayoutBox cell = pendingRow.Children[i];
                if (cell.Status == BoxLayoutStatus.Complete)
                {
                    cell.Status = BoxLayoutStatus.All;
                    for (int j = 0; j < cell.Children.Count; j++)
                    {
                        cell.Children[j].Status = BoxLayoutStatus.Complete;
                    }
                }
            }
            for (int rowIndex = 0; rowIndex < pendingIndex; rowIndex++)
            {
                LayoutBox row = layoutBox.Children[rowIndex];
                // With rowSpans[0] = 3 and pending row 2, 0 + 3 > 2, so row 0 is treated as
                // crossing the break.
                if (rowSpans[rowIndex] > 1 && rowIndex + rowSpans[rowIndex] > pendingIndex)
                {
                    row.Status = BoxLayoutStatus.All;
                    for (int i = 0; i < row.Children.Count; i++)
                    {
                        LayoutBox cell = row.Children[i];
                        int rowSpan = ((TableCell2)((BlockContainerBox)rules.SortedChildren[rowIndex]).SortedChildren[i]).RowSpan;
                        if (rowSpan > 1 && rowIndex + rowSpan > pendingIndex)
                        {
                            cell.Status = BoxLayoutStatus.All;
                            for (int j = 0; j < cell.Children.Count; j++)
                            {
                                cell.Children[j].Status = BoxLayoutStatus.Complete;
                            }
                        }
                        else
                        {
                            cell.Status = BoxLayoutStatus.Complete;
                        }
                    }
                }
                else
                {
                    row.Status = BoxLayoutStatus.Complete;
                }
            }
        }

        /// <summary>
        /// Hard covers forced breaks and the avoid-break case, Soft means content was left for a
        /// later page, and None means the box was placed entirely.
        /// </summary>
        private enum BreakType
        {
            Hard,
            Soft,
            None
        }

        /// <summary>
        /// Lays out one range for a page. In a horizontal pass, the first call returns the report
        /// item's full size as Complete and clears firstPass. Later calls continue an existing
        /// horizontal fragment without laying out again. Otherwise the cloned box is paginated
        /// through DetermineBreak, the width is clipped to the report item, and a result wider than
        /// the available width is cut into a horizontal fragment starting at 0.
        /// </summary>
        internal static LayoutResult LayoutFragment(FormattedContentRange range, LayoutDirection direction, SizeF available, ref bool firstPass)
        {
            bool horizontal = (direction & LayoutDirection.Horizontal) != 0;
            PointF offset = PointF.Empty;
            SizeF size = SizeF.Empty;
            LayoutStatus status = LayoutStatus.None;
            if (horizontal && (firstPass || range.FragmentStart >= 0f))
            {
                if (firstPass)
                {
                    firstPass = false;
                    return new LayoutResult(range, LayoutStatus.Complete, new SizeF(range.ReportItem.Width.ToTwips(), range.ReportItem.Height.ToTwips()));
                }
                offset = range.Offset;
                size = range.ContainerSize;
                float fragmentStart = range.FragmentStart;
                float fragmentLength = range.FragmentLength;
                // Content beyond the end of the fragment keeps horizontal continuation going. A
                // container 20000 wide with a fragment starting at 0 and 8000 long leaves 12000
                // still to show.
                if (FloatComparer.IsGreater(size.Width - (fragmentStart + fragmentLength), 0f))
                {
                    status |= LayoutStatus.ContinueHorizontally;
                    if ((status & LayoutStatus.Complete) != 0)
                    {
                        status &= ~LayoutStatus.Complete;
                    }
                    status |= LayoutStatus.SomeContent;
                }
                else if (!range.IsFragment)
                {
                    status = LayoutStatus.Complete;
                }
                else
                {
                    status |= LayoutStatus.SomeContent;
                }
                return new LayoutResult(new FormattedContentRange(range.Range, range.ReportItem, range.Box, offset, status, size, PointF.Empty, fragmentStart, fragmentLength, range.IsFragment), status, new SizeF(Math.Min(available.Width, fragmentLength), available.Height));
            }

            firstPass = false;
            LayoutBox box = range.Box.Clone() as LayoutBox;
            PointF extent = default(PointF);
            if (range.ReportItem.ContainingBlock != null)
            {
                // Pagination runs only when the report item has a containing block. Otherwise size
                // and extent stay empty.
                DetermineBreak(range.ReportItem.ContainingBlock, available, ref status, ref offset, ref size, box, ref extent);
            }
            if (size.Width > range.ReportItem.Width.ToTwips())
            {
                size.Width = range.ReportItem.Width.ToTwips();
            }
            // A box fully laid out completes the range. Anything less asks for a vertical
            // continuation with a forced page break.
            if (box.Status == BoxLayoutStatus.All)
            {
                status = LayoutStatus.Complete;
            }
            else
            {
                status |= LayoutStatus.ContinueVertically | LayoutStatus.ForcedVerticalPageBreak;
            }
            if (FloatComparer.IsGreater(size.Width, available.Width))
            {
                float fragmentStart = 0f;
                float fragmentLength = available.Width;
                status |= LayoutStatus.ContinueHorizontally;
                if ((status & LayoutStatus.Complete) != 0)
                {
                    status &= ~LayoutStatus.Complete;
                    status |= LayoutStatus.SomeContent;
                }
                // The fragment is marked as such only when a forced vertical break was requested,
                // and the reported height is capped at the available height.
                return new LayoutResult(new FormattedContentRange(range.Range, range.ReportItem, box, offset, status, size, extent, fragmentStart, fragmentLength, (status & LayoutStatus.ForcedVerticalPageBreak) != 0), status, new SizeF(available.Width, Math.Min(available.Height, size.Height)));
            }
            return new LayoutResult(new FormattedContentRange(range.Range, range.ReportItem, box, offset, status, size, extent), status, new SizeF(size.Width, size.Height));
        }

        /// <summary>
        /// Moves an existing range on to its next page window. StartHorzRange, EndHorzRange and
        /// EndVertRange describe the window, and a value of -1 or below 0 means it is unset and
        /// must be recomputed from the full content size. A horizontal first pass returns the
        /// report item's full size without changing anything.
        /// </summary>
        internal static LayoutResult LayoutFragmentRange(FormattedContentRange range, LayoutDirection direction, SizeF available, ref bool firstPass)
        {
            bool horizontal = (direction & LayoutDirection.Horizontal) != 0;
            bool clippedHorizontally = false;
            float fragmentStart = range.FragmentStart;
            float fragmentLength = range.FragmentLength;
            if (horizontal && firstPass)
            {
                firstPass = false;
                return new LayoutResult(range, LayoutStatus.Complete, new SizeF(range.ReportItem.Width.ToTwips(), range.ReportItem.Height.ToTwips()));
            }
            firstPass = false;
            LayoutStatus status = range.Status;
            PointF offset = range.Offset;
            SizeF size = range.ContainerSize;
            PointF contentOffset = range.ContentOffset;
            LayoutBox box = range.Box;
            if (size.Width > range.ReportItem.Width.ToTwips() && !range.ReportItem.Width.IsUndefined)
            {
                size.Width = range.ReportItem.Width.ToTwips();
            }
            // Vertical passes set the status from the box's layout state. Horizontal passes keep
            // the range's stored status.
            if (!horizontal)
            {
                if (box.Status == BoxLayoutStatus.All)
                {
                    status = LayoutStatus.Complete;
                }
                else
                {
                    status |= LayoutStatus.ContinueVertically | LayoutStatus.ForcedVerticalPageBreak;
                }
            }
            // Offsets count as content already scrolled past. An offset of (0, -3000) with a
            // container of 8000 by 5000 gives a full size of 8000 by 8000.
            SizeF fullSize = new SizeF(Math.Abs(offset.X) + size.Width, Math.Abs(offset.Y) + size.Height);
            if (range.EndHorzRange <= 0f)
            {
                range.EndHorzRange = fullSize.Width;
            }
            if (range.EndVertRange <= 0f)
            {
                range.EndVertRange = fullSize.Height;
            }
            SizeF rangeSize = new SizeF(range.EndHorzRange - range.StartHorzRange, range.EndVertRange - range.StartVertRange);
            // The window is limited to the available width, and the limit is noted so the vertical
            // end is reset rather than the horizontal one.
            if (available.Width > 0f && rangeSize.Width > available.Width)
            {
                rangeSize.Width = available.Width;
                range.EndHorzRange = range.StartHorzRange + available.Width;
                clippedHorizontally = true;
            }
            if (direction != LayoutDirection.Horizontal && !clippedHorizontally)
            {
                range.EndHorzRange = -1f;
            }
            else
            {
                range.EndVertRange = -1f;
            }
            // A window taller than the page ends at the content offset, measured from the range's
            // offset.
            if (available.Height > 0f && rangeSize.Height > available.Height)
            {
                rangeSize.Height = available.Height;
                range.EndVertRange = contentOffset.Y - offset.Y;
            }
            // A horizontal end past the content width resets, unless this is a purely horizontal
            // pass with a vertical end. In that case the range is replaced by a StaticRange at
            // that end.
            if (FloatComparer.IsGreater(range.EndHorzRange, fullSize.Width))
            {
                if (direction == LayoutDirection.Horizontal && range.EndVertRange > 0f)
                {
                    range.Range = new FormattedContentRange.StaticRange(range.EndVertRange);
                }
                else
                {
                    range.EndHorzRange = -1f;
                }
            }
            // Ends that reach the full size are reset to -1, so the next call starts over from the
            // full size.
            if (FloatComparer.IsGreaterOrEqual(range.EndVertRange, fullSize.Height))
            {
                range.EndVertRange = -1f;
            }
            if (FloatComparer.IsGreaterOrEqual(range.EndHorzRange, fullSize.Width))
            {
                range.EndHorzRange = -1f;
            }
            if (horizontal)
            {
                return new LayoutResult(new FormattedContentRange(range.Range, range.ReportItem, range.Box, offset, status, size, contentOffset, fragmentStart, fragmentLength, range.IsFragment), status, new SizeF(available.Width, available.Height));
            }
            // In a vertical pass, content wider than the available width starts a horizontal
            // fragment at 0 with the available width as its length.
            if (available.Width > 0f && FloatComparer.IsGreater(size.Width, available.Width))
            {
                fragmentStart = 0f;
                fragmentLength = available.Width;
                status |= LayoutStatus.ContinueHorizontally;
                if ((status & LayoutStatus.Complete) != 0)
                {
                    status &= ~LayoutStatus.Complete;
                    status |= LayoutStatus.SomeContent;
                }
                return new LayoutResult(new FormattedContentRange(range.Range, range.ReportItem, box, offset, status, size, contentOffset, fragmentStart, fragmentLength, (status & LayoutStatus.ForcedVerticalPageBreak) != 0), status, new SizeF(available.Width, available.Height));
            }
            return new LayoutResult(new FormattedContentRange(range.Range, range.ReportItem, box, offset, status, size, contentOffset), status, new SizeF(size.Width, size.Height));
        }

        /// <summary>
        /// The Y coordinate adds up the box's own Y and every container's Y. The X coordinate
        /// starts at zero and adds only the containers' X values.
        /// </summary>
        private static PointF GetAbsoluteLocation(LayoutBox2 box)
        {
            PointF location = PointF.Empty;
            location.Y = box.Location.Y;
            for (LayoutBox2 container = box.Container as LayoutBox2; container != null; container = container.Container as LayoutBox2)
            {
                location.X = location.X + container.Location.X;
                location.Y = location.Y + container.Location.Y;
            }
            return location;
        }

        /// <summary>
        /// Reports whether any part of the box was placed earlier. Complete counts as placed and
        /// None as not. A positive StartIndex counts as placed when ChildCount is non-negative.
        /// Otherwise the answer is true if any child, searched recursively, was placed.
        /// </summary>
        private static bool HasLaidOutContent(LayoutBox box)
        {
            if (box.Status == BoxLayoutStatus.Complete)
            {
                return true;
            }
            if (box.Status == BoxLayoutStatus.None)
            {
                return false;
            }
            if (box.ChildCount >= 0 && box.StartIndex > 0)
            {
                return true;
            }
            if (box.HasChildren)
            {
                foreach (LayoutBox child in box.Children)
                {
                    if (HasLaidOutContent(child))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
