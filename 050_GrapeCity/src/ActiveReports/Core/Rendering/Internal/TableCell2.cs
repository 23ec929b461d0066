/*
 * Lays out, sizes and paints one table cell as a block box. The constructor reads span,
 * cellpadding and border attributes from the cell and its enclosing TableBox, then applies insets
 * through rux.dwq. MeasureContent lays out the children inline or as blocks and fixes the cell
 * size. The min/max width helpers use the lines that layout produced to report content widths for
 * column sizing. Draw paints the background, the children and then the borders. In collapsed mode,
 * CellBorderInfo compares each edge with the neighbouring cells' edges through TryGetCell and
 * GetBorders, so only the winning edge and its corners are drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes.Tables;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class TableCell2 : BlockBox
    {
        /// <summary>
        /// Scale between pixels and twips (1440 per inch at 96 pixels per inch), used to turn the
        /// table's cellpadding and border attributes into layout units: cellpadding="2" becomes 30.
        /// </summary>
        private const int TwipsPerPixel = 15;
        #region Fields

        /// <summary>
        /// Row and column spans start at 1; the constructor replaces them only with a parsed value
        /// above zero.
        /// </summary>
        private int rowSpan = 1;
        private int colSpan = 1;
        /// <summary>
        /// Column and row indexes stay -1 until a caller assigns them; Draw, DrawBorders and
        /// CellBorderInfo.FromCell check the column index against the table's column count before
        /// using it.
        /// </summary>
        private int columnIndex = -1;
        /// <summary>
        /// Empty means no measurement has happened yet, so MaxSize falls back to the base value;
        /// MeasureContent stores the size it was given here.
        /// </summary>
        private SizeF maxSize = SizeF.Empty;
        /// <summary>
        /// Result of the last MeasureContent, which SetHeight can overwrite; Size returns it as is.
        /// </summary>
        private SizeF size;

        /// <summary>
        /// Cache flag for SpecifiedWidth; once set, nothing in this class clears it, so the first
        /// computed width is reused.
        /// </summary>
        private bool specifiedWidthResolved;
        /// <summary>
        /// -1 means no usable width: no element, a non-primitive value, or "auto".
        /// </summary>
        private float specifiedWidth = -1;
        private VerticalAlignment verticalAlignment;
        private int rowIndex = -1;

        #endregion Fields 

        #region Constructors

        /// <summary>
        /// Builds a cell from a markup element. Attribute spans are parsed first, then table-level
        /// cellpadding and border attributes are merged into ruw, and vertical-align is read last
        /// from the computed style.
        /// </summary>
        public TableCell2(ElementNode element, ILayoutBox container, RenderContext context) : base(element, container, BoxType.Block, context)
        {
            // Gives egp four entries, one per BoxSide index.
            ruw.egp = new float[4];
            if (element.HasAttribute("rowspan"))
            {
                // Unparsable text keeps the default span of 1, and zero or negative values are
                // forced back to 1, so spans are always at least 1.
                if (!TextLayoutHelper.TryParseInt32(element.GetAttribute("rowspan"), out rowSpan))
                    rowSpan = 1;
                if (rowSpan <= 0)
                    rowSpan = 1;
            }

            if (element.HasAttribute("colspan"))
            {
                if (!TextLayoutHelper.TryParseInt32(element.GetAttribute("colspan"), out colSpan))
                    colSpan = 1;
                if (colSpan <= 0)
                    colSpan = 1;
            }

            if (Table != null)
            {
                // The table element's attributes stand in for per-cell values; it may be null when
                // the table content is not an XmlElement.
                var margins = Table.Content.Element as XmlElement;
                // The cellpadding attribute is used only when every side of egq is zero, so any
                // non-zero value already in egq wins over the attribute.
                if ((ruw.egq != null) && ruw.egq.All(p => p == 0))
                {
                    if (margins != null && margins.HasAttribute("cellpadding"))
                    {
                        int padding, value;
                        // A value that int.TryParse rejects gives 0; cellpadding="3" gives 45 on
                        // every side.
                        padding = TwipsPerPixel * (int.TryParse(margins.GetAttribute("cellpadding"), out value) ? value : 0);
                        ruw.egq = new float[] { padding, padding, padding, padding };
                        // Applies the new egq values without adding egr widths.
                        ApplyInsets(false);
                    }
                }

                // When Table.Spacing.rvr is false, insets are applied without egr; InlineLayout
                // instances skip this step.
                if (!Table.Spacing.rvr && !(this is InlineLayout))
                {
                    ApplyInsets();
                }

                // Any border attribute parsed as a positive number in invariant culture qualifies;
                // the width used is always one pixel (15), whatever the attribute value, so
                // border="3" gives the same 15 as border="1".
                if (margins != null && margins.HasAttribute("border") && double.TryParse(margins.GetAttribute("border"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var borderAttr) && borderAttr > 0)
                {
                    var lineStyle = BorderStyle.Solid;
                    var color = Color.Black;
                    float border = TwipsPerPixel;
                    // With no egr array yet, only the widths are set; egt and egs stay as they
                    // are.
                    if (ruw.egr == null)
                    {
                        ruw.egr = new[] { border, border, border, border };
                    }
                    else
                    {
                        // For an existing border set, each side is replaced only when the
                        // one-pixel solid black border compares greater than the current one, so
                        // stronger cell borders survive.
                        foreach (BoxSide side in Enum.GetValues(typeof(BoxSide)))
                        {
                            var currentBorder = new BorderElement(ruw, side);
                            var newBorder = new BorderElement(border, lineStyle, color);
                            if (newBorder > currentBorder)
                            {
                                ruw.egr[(int)side] = border;
                                ruw.egt[(int)side] = lineStyle;
                                ruw.egs[(int)side] = color;
                            }
                        }
                    }


                    // Re-applies insets, adding egr widths only when Table.Spacing.rvr is true.
                    ApplyInsets(Table.Spacing.rvr);
                }

            }

            // Only middle, top and bottom are recognised; any other value, including baseline,
            // falls to Middle.
            var va = ComputedStyle().GetPropertyValue("vertical-align");
            switch (va)
            {
                case "middle":
                    verticalAlignment = VerticalAlignment.Middle;
                    break;
                case "top":
                    verticalAlignment = VerticalAlignment.Top;
                    break;
                case "bottom":
                    verticalAlignment = VerticalAlignment.Bottom;
                    break;
                default:
                    verticalAlignment = VerticalAlignment.Middle;
                    break;
            }
        }

        /// <summary>
        /// Builds an anonymous cell from a style only: no span or table attributes are read, and
        /// alignment is fixed to Baseline, which makes ApplyVerticalAlignment use the row baseline.
        /// </summary>
        public TableCell2(ICssStyleDeclaration style, ILayoutBox container, RenderContext context) : base(style, container, BoxType.Block, context)
        {

            if (Table != null)
            {
                if (!Table.Spacing.rvr)
                {
                    if (!(this is InlineLayout))
                    {
                        ApplyInsets();
                    }

                }
            }

            verticalAlignment = VerticalAlignment.Baseline;
        }

        #endregion Constructors 

        #region Properties
        /// <summary>
        /// Width requested by the cell's CSS, computed once and cached. A percentage is taken
        /// against the container's ChildSize width: 50% of 6000 gives 6000 * 50 / 100 = 3000. Any
        /// other primitive except "auto" is converted by dqq.
        /// </summary>
        internal float SpecifiedWidth
        {
            get
            {

                if (specifiedWidthResolved)
                    return specifiedWidth;

                specifiedWidthResolved = true;
                specifiedWidth = -1;

                if (Content?.Element == null)
                    return specifiedWidth;

                var value = ComputedStyle().GetPropertyCssValue("width");
                var primitive = value as CssPrimitiveValue;
                if (primitive == null)
                    return specifiedWidth;

                if (primitive.PrimitiveType == CssPrimitiveType.Percentage)
                {
                    specifiedWidth = (float)(Container.ChildSize.Width * primitive.GetFloatValue(CssPrimitiveType.Percentage));
                    specifiedWidth = specifiedWidth / 100;
                }
                else if (!"auto".Equals(value.CssText, StringComparison.InvariantCultureIgnoreCase))
                {
                    specifiedWidth = primitive.dqq();
                }

                return specifiedWidth;
            }
        }

        /// <summary>
        /// Falls back to the base maximum until MeasureContent has stored a size.
        /// </summary>
        public override SizeF MaxSize => maxSize.IsEmpty ? base.MaxSize : maxSize;

        public override SizeF Size => size;

        public override float MinimumContentWidth => GetMinimumContentWidth();

        public override float MaximumContentWidth => GetMaximumContentWidth();

        /// <summary>
        /// Space for children: MaxSize minus the eff and efg sums from ruw. When Table.Spacing.rvr
        /// is false, the egr widths are subtracted back out of those sums, so they are not taken
        /// from the children's space.
        /// </summary>
        public override SizeF ChildSize
        {
            get
            {
                var mergedSize = MaxSize;

                var margin = BlockBox.eff(ruw);
                var padding = BlockBox.efg(ruw);

                if (ruw.ruy == false && Table != null)
                {
                    if (!Table.Spacing.rvr)
                    {
                        margin.Height -= ruw.egr[0];
                        margin.Width -= ruw.egr[3];
                        padding.Height -= ruw.egr[2];
                        padding.Width -= ruw.egr[1];
                    }
                }

                mergedSize.Height -= (margin.Height + padding.Height);
                mergedSize.Width -= (margin.Width + padding.Width);

                return mergedSize;
            }
        }

        /// <summary>
        /// Walks up the parent chain to the nearest TableBox; null when the cell is not inside a
        /// table.
        /// </summary>
        internal TableBox Table
        {
            get
            {
                ILayoutBox parent = Parent;
                while (parent != null && !(parent is TableBox))
                {
                    parent = parent.Parent;
                }
                if (parent == null)
                    return null;
                return parent as TableBox;
            }
        }

        internal int ColSpan => colSpan;

        internal int ColumnIndex
        {
            get => columnIndex;

            set => columnIndex = value;
        }

        internal int RowIndex
        {
            get => rowIndex;

            set => rowIndex = value;
        }

        internal int RowSpan => rowSpan;

        internal VerticalAlignment CellVerticalAlignment => verticalAlignment;

        #endregion Properties 

        #region Methods
        /// <summary>
        /// Passes the left/top and right/bottom totals of egq, plus egr when cs is true, to
        /// rux.dwq. Example: egq 30 on each side and egr 15 with cs true gives (45, 45) and (45,
        /// 45). Does nothing when ruw.ruy is set.
        /// </summary>
        private void ApplyInsets(bool cs = false)
        {
            if (ruw.ruy)
                return;

            var boarderWidths = SizeF.Empty;
            boarderWidths.Width += ruw.egq[(int)BoxSide.Left];

            if (cs)
            {
                boarderWidths.Width += ruw.egr[(int)BoxSide.Left];
            }

            boarderWidths.Height += ruw.egq[(int)BoxSide.Top];

            if (cs)
            {
                boarderWidths.Height += ruw.egr[(int)BoxSide.Top];
            }

            var boarderHeights = SizeF.Empty;
            boarderHeights.Width += ruw.egq[(int)BoxSide.Right];

            if (cs)
            {
                boarderHeights.Width += ruw.egr[(int)BoxSide.Right];
            }

            boarderHeights.Height += ruw.egq[(int)BoxSide.Bottom];

            if (cs)
            {
                boarderHeights.Height += ruw.egr[(int)BoxSide.Bottom];
            }

            rux.dwq(boarderWidths, boarderHeights);
        }

        /// <summary>
        /// Only the first child is asked: its answer is returned right away, and a cell with no
        /// children never forces a split.
        /// </summary>
        public override bool ForceToSplit(float maxHeight)
        {
            foreach (LayoutBox2 box in Children)
            {
                return box.ForceToSplit(maxHeight);
            }

            return false;
        }

        /// <summary>
        /// Lays out the children within childSize and returns the cell's size; the width and height
        /// helpers also call it again to get fresh lines.
        /// </summary>
        protected override SizeF MeasureContent(SizeF childSize)
        {
            //already laid out
            if (Lines.Count > 0 || Floats.Count > 0 || PositionedBoxes.Count > 0)
                rux.Reset();
            // Stored so MaxSize and ChildSize reflect this measurement; CalculateMinimumWidth
            // restores the earlier value afterwards.
            maxSize = childSize;
            float maxWidth = childSize.Width;
            rux.MaxSize = childSize;
            BuildChildren();

            //Lay out inline unless the first child is a block box.
            var isInline = true;
            if (Children.Count > 0 && Children[0].DisplayType == BoxType.Block)
                isInline = false;

            if (isInline)
                LayoutEngine.LayoutInline(this);
            else
                LayoutEngine.LayoutBlock(this);

            // The width given to CalcSize leaves out egq on both sides and, in separated mode or
            // outside a table, egr as well.
            if (!ruw.ruy)
            {
                maxWidth -= (ruw.egq[(int)BoxSide.Left] + ruw.egq[(int)BoxSide.Right]);
                // With no table the null check yields true, so egr is subtracted as in separated
                // mode.
                if (Table?.Spacing.rvr ?? true)
                    maxWidth -= (ruw.egr[(int)BoxSide.Left] + ruw.egr[(int)BoxSide.Right]);
            }

            size = rux.CalcSize(maxWidth, -1);
            if (Content?.Element == null)
                return size;

            // A fixed, non-percentage, non-auto CSS height overrides the measured height. With
            // table-layout fixed it is used as is; otherwise it can only grow the cell: measured
            // 300 with height 500 gives 500, with height 200 stays 300.
            var h = ComputedStyle().GetPropertyCssValue("height");
            if (h != null && ((CssPrimitiveValue)h).PrimitiveType != CssPrimitiveType.Percentage && !"auto".Equals(h.CssText, StringComparison.InvariantCultureIgnoreCase))
            {
                var height = ((CssPrimitiveValue)h).dqq();
                var tableLayout = ComputedStyle().GetPropertyCssValue("table-layout");
                if (tableLayout != null && "fixed".Equals(tableLayout.CssText))
                {
                    size.Height = height;
                }
                else if (height >= size.Height)
                    size.Height = height;
            }

            return size;
        }

        /// <summary>
        /// Lets the table stretch the cell to the row height after measurement;
        /// ApplyVerticalAlignment uses this height.
        /// </summary>
        internal void SetHeight(float height) => size.Height = height;

        /// <summary>
        /// Widest unbreakable piece across all lines: the largest MinimumContentWidth of any box,
        /// and for nested blocks their own recursive minimum plus their left and right offsets.
        /// </summary>
        private static float GetMinimumLinesWidth(BlockBox block)
        {
            float sum = 0;

            foreach (LineBox line in block.Lines)
            {
                foreach (LayoutBox2 box in line.Boxes)
                {
                    var childBlock = box as BlockBox;
                    if (childBlock != null)
                    {
                        var width = GetMinimumLinesWidth(childBlock) + childBlock.TopLeftOffset.Width + childBlock.BottomRightOffset.Width;
                        sum = Math.Max(sum, width);
                    }

                    var minWidth = box.MinimumContentWidth;
                    sum = Math.Max(sum, minWidth);
                }
            }
            return sum;
        }

        /// <summary>
        /// Widest line if nothing wrapped. Inline boxes on a line add up; a block box closes the
        /// running sum. Example: inline 40, inline 60, block 80, inline 30 gives runs of 100, then
        /// max(80, 100) = 100, then 30, so the result is 100.
        /// </summary>
        private static float GetMaximumLinesWidth(BlockBox block)
        {
            float max = 0;

            foreach (LineBox line in block.Lines)
            {
                float lineWidth = 0;
                foreach (LayoutBox2 box in line.Boxes)
                {
                    float width = 0;
                    var childBlock = box as BlockBox;
                    if (childBlock != null)
                    {
                        width = GetMaximumLinesWidth(childBlock) + childBlock.TopLeftOffset.Width + childBlock.BottomRightOffset.Width;
                    }

                    width = Math.Max(width, box.MaximumContentWidth);
                    if (box.DisplayType == BoxType.Block)
                    {
                        lineWidth = Math.Max(width, lineWidth);
                        max = Math.Max(lineWidth, max);
                        lineWidth = 0;
                    }
                    else
                    {
                        lineWidth += width;
                    }
                }
                max = Math.Max(lineWidth, max);
            }
            return max;
        }

        /// <summary>
        /// Measures with the current ChildSize, then restores maxSize so the probe leaves no trace
        /// in MaxSize. A positive SpecifiedWidth caps the lines' minimum when there are children;
        /// horizontal border and padding widths are then added.
        /// </summary>
        internal float CalculateMinimumWidth()
        {
            var savedMaxSize = MaxSize;
            try
            {
                MeasureContent(ChildSize);
            }
            finally
            {
                maxSize = savedMaxSize;
            }

            // Reads the lines the MeasureContent call above just produced.
            var result = GetMinimumLinesWidth(this);
            if (Children.Count > 0 && SpecifiedWidth > 0)
                result = Math.Min(result, SpecifiedWidth);

            return result + HorizontalBorderWidth + HorizontalPaddingWidth;
        }

        //确定单元格的最小文本宽度
        internal float GetMinimumContentWidth()
        {
            // Re-measures with the current MaxSize so the lines are fresh, and, unlike
            // CalculateMinimumWidth, keeps the maxSize that MeasureContent stores.
            MeasureContent(MaxSize);
            var result = GetMinimumLinesWidth(this);
            foreach (LayoutBox2 child in Children)//对于当前一个单元格中存在多个子box(目前只会存在类似 ul和li组合的情况) 取 子box文本宽度的最大值
            {
                // The first child that cannot break sets a floor of its own minimum width plus the
                // text indent; the loop stops there.
                if (!child.AllowsBreak(true) && Content != null && Content.Element != null)
                {
                    var bdrSpacingWidth = TextLayoutHelper.GetTextIndent(ComputedStyle(), this);
                    result = Math.Max(child.MinimumContentWidth + bdrSpacingWidth, result);
                    break;
                }
            }
            // SpecifiedWidth acts as a floor here; at its default of -1 it has no effect.
            return Math.Max(result, SpecifiedWidth) + HorizontalBorderWidth + HorizontalPaddingWidth;
        }

        //确定单元格的最大文本宽度
        internal float GetMaximumContentWidth()
        {
            // Uses the lines from the last layout without measuring first, so a MeasureContent
            // call must come before it.
            var result = GetMaximumLinesWidth(this);
            foreach (LayoutBox2 child in Children)
            {
                // The text indent is added to the running result once per child, before it is
                // compared with that child's maximum width; with two children and an indent of 10,
                // up to 20 can be added.
                if (Content != null && Content.Element != null)
                {
                    var bdrSpacingWidth = TextLayoutHelper.GetTextIndent(ComputedStyle(), this);
                    result += bdrSpacingWidth;
                }
                result = Math.Max(result, child.MaximumContentWidth);
            }

            return Math.Max(result, SpecifiedWidth) + HorizontalBorderWidth + HorizontalPaddingWidth;
        }

        /// <summary>
        /// Left plus right egr, counted only in separated mode or outside a table; in collapsed
        /// mode the borders are not part of the cell's width, and it is 0 when ruw.ruy is set.
        /// </summary>
        float HorizontalBorderWidth
        {
            get
            {
                var width = 0f;
                if (Table == null || Table.Spacing.rvr)
                {
                    if (!ruw.ruy)
                    {
                        width = ruw.egr[(int)BoxSide.Left] + ruw.egr[(int)BoxSide.Right];
                    }
                }
                return width;
            }
        }

        /// <summary>
        /// Left plus right egq, or 0 when ruw.ruy is set.
        /// </summary>
        float HorizontalPaddingWidth
        {
            get
            {
                var width = 0f;
                if (!ruw.ruy)
                {
                    width = ruw.egq[(int)BoxSide.Left] + ruw.egq[(int)BoxSide.Right];
                }
                return width;
            }
        }

        /// <summary>
        /// Finds the cell that covers (column, row), including one spanning into it from the left
        /// or from above. It probes FindChildAtIndex from column down to 0 and keeps the first hit,
        /// drops it if its ColumnIndex + ColSpan does not reach the column, and then retries on the
        /// row above. Example: a cell at index 1 with ColSpan 3 covers column 3 (1 + 3 = 4 &gt; 3)
        /// but not column 4.
        /// </summary>
        private static bool TryGetCell(TableBox table, int column, int row, out TableCell2 cell)
        {
            cell = null;
            // Out-of-range coordinates give false; this is how FromCell learns a neighbour is
            // missing at the table's edges.
            if (row < 0 || column < 0 || column >= table.Columns.Count)
                return false;

            var rowBox = TableBox.elg(table, row);
            if (rowBox == null)
                return false;

            for (int i = column; cell == null && i >= 0; i--)
            {
                cell = rowBox.FindChildAtIndex(i);
            }

            if (cell != null && cell.ColumnIndex + cell.ColSpan <= column)
                cell = null;

            // The retry repeats upward row by row until a cell is found or row 0 is reached.
            if (cell == null && row > 0)
            {
                row--;
                TryGetCell(table, column, row, out cell);
            }

            return cell != null;
        }

        /// <summary>
        /// Borders of the cell covering (column, row), or null when there is none, so neighbours
        /// off the table drop out of the comparisons.
        /// </summary>
        private static CellBorders? GetBorders(TableBox table, int column, int row)
        {
            TableCell2 cell;
            if (!TryGetCell(table, column, row, out cell))
                return null;
            var result = new CellBorders()
            {
                Top = new BorderElement(cell.ruw, BoxSide.Top),
                Right = new BorderElement(cell.ruw, BoxSide.Right),
                Bottom = new BorderElement(cell.ruw, BoxSide.Bottom),
                Left = new BorderElement(cell.ruw, BoxSide.Left)
            };

            //Only the borders of the cells spanned vertically that are at the edges of the block are to be shown. The borders inside the block are drawn for the master cell.
            if (cell.RowSpan > 1 && cell.RowIndex != row)
            {
                // Replaced by a zero-width, none-style transparent edge, which loses every
                // comparison in IsDominant and adds nothing to MaxOf.
                result.Top = new BorderElement(0, BorderStyle.None, Color.Transparent);
            }

            //Only the borders of the cells spanned horizontally that are at the edges of the block are to be shown. The borders inside the block are drawn for the master cell.
            if (cell.ColSpan > 1 && cell.ColumnIndex != column)
            {
                result.Left = new BorderElement(0, BorderStyle.None, Color.Transparent);
            }

            return result;
        }

        /// <summary>
        /// Largest value, ignoring nulls because a comparison with null is false. The result is 0
        /// when all are null or none is positive.
        /// </summary>
        private static float MaxOf(params float?[] values)
        {
            var max = 0f;
            foreach (var value in values)
            {
                if (value > max)
                    max = value.Value;
            }
            return max;
        }

        /// <summary>
        /// Determines whether the specified border is wider or equal than all others
        /// </summary>
        /// <param name="b">The border.</param>
        /// <param name="ignoreHidden">if set to <c>true</c> [Borders with style "hidden" are ignored].</param>
        /// <param name="borders">The borders to compare to.</param>
        /// <returns><c>true</c> if the specified border is wider or equal than all others; otherwise, <c>false</c>.</returns>
        private static bool IsDominant(BorderElement? b, bool ignoreHidden, params BorderElement?[] borders)
        {

            // Ties count as dominant, because only a strictly greater competitor makes this return
            // false; so two equal neighbours can both claim the same edge or corner.
            if (b == null || (ignoreHidden && b.Value.Style == BorderStyle.Hidden))
                return false;
            foreach (var otherBorder in borders)
            {
                if (otherBorder == null)
                    continue;
                if (ignoreHidden)
                {
                    if (otherBorder.Value.Style == BorderStyle.Hidden)
                        continue;
                }

                if (b < otherBorder)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Passes only the egq totals to rux.dwq, with no egr widths and no ruw.ruy check.
        /// </summary>
        internal void ApplyPadding()
        {
            var margin = SizeF.Empty;
            margin.Width += ruw.egq[(int)BoxSide.Left];
            margin.Height += ruw.egq[(int)BoxSide.Top];
            var padding = SizeF.Empty;
            padding.Width += ruw.egq[(int)BoxSide.Right];
            padding.Height += ruw.egq[(int)BoxSide.Bottom];
            rux.dwq(margin, padding);
        }

        /// <summary>
        /// Moves the line boxes down inside a cell taller than its content. Top leaves them; Bottom
        /// moves by the full spare height; Middle by half; Baseline by the row baseline minus the
        /// first line's baseline. Example: cell 300 and content 285 in Middle gives 7.5, truncated
        /// to 7 by the int cast.
        /// </summary>
        internal void ApplyVerticalAlignment(float baseline)
        {
            // CalcSize with -1 for both limits gives the natural content size.
            var contentSize = rux.CalcSize(-1, -1);
            float offset = Size.Height - contentSize.Height;
            // No spare height means no move, even for baseline alignment.
            if (offset <= 0)
                return;

            switch (CellVerticalAlignment)
            {
                case VerticalAlignment.Top:
                    return;
                case VerticalAlignment.Bottom:
                    break;
                case VerticalAlignment.Middle:
                    offset /= 2;
                    break;
                default:
                    var firstBaseline = 0f;
                    if (Lines.Count > 0)
                        firstBaseline = Lines[0].Baseline;
                    offset = baseline - firstBaseline;
                    break;
            }

            // Only boxes on Lines are moved; floats and positioned boxes keep their places.
            foreach (LineBox line in Lines)
            {
                foreach (LayoutBox2 box in line.Boxes)
                {
                    box.Location = new PointF(box.Location.X, box.Location.Y + (int)offset);
                }
            }
        }

        /// <summary>
        /// Paints one page's part of the cell. Complete and End statuses draw nothing. Later steps
        /// use local coordinates with the origin at the cell's top-left.
        /// </summary>
        public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
        {
            if (content.CurrentBoxStatus.Status == BoxLayoutStatus.Complete)
                return;
            if (content.CurrentBoxStatus.Status == BoxLayoutStatus.End)
                return;

            // Saved so it can be restored after each nested child has drawn with its own status.
            var currentBoxStatus = content.CurrentBoxStatus;
            var rect = new RectangleF(Location, Size);
            context.Canvas.PushState();
            // The first PushState is matched by the PopState at the end, after the borders.
            context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, rect.Location.X, rect.Location.Y, MatrixOrderEx.Prepend);

            var bgColor = Color.Transparent;
            if (Content != null && Content.Element != null)
            {
                var bg = ComputedStyle().GetPropertyCssValue("background-color");
                if (bg != null)
                    bgColor = eey(bg);
            }

            // Background falls back from the cell to its row and then to its column; any colour
            // with an alpha of zero counts as transparent.
            if (bgColor.A == Color.Transparent.A)
            {
                var table = Table;
                if (table != null)
                {
                    var row = TableBox.elg(table, rowIndex);
                    if (row != null && row.Content != null && row.Content.Element != null)
                    {
                        var bg = row.ComputedStyle().GetPropertyCssValue("background-color");
                        if (bg != null)
                            bgColor = eey(bg);
                    }
                    if (bgColor.A == Color.Transparent.A && columnIndex >= 0 && columnIndex < table.Columns.Count)
                    {
                        var col = table.Columns[columnIndex] as InlineBox;
                        if (col != null && col.Content != null && col.Content.Element != null)
                        {
                            var bg = col.ComputedStyle().GetPropertyCssValue("background-color");
                            if (bg != null)
                                bgColor = eey(bg);
                        }
                    }
                }
            }




            // With children present, the top edge is skipped unless BorderPainter.IsExhausted
            // agrees, and the bottom edge unless IsAllLaidOut does; with no children both are
            // drawn.
            var shouldDrawBefore = true;
            var shouldDrawAfter = true;
            if (SortedChildren.Count > 0)
            {
                var shouldAlienBefore = BorderPainter.IsExhausted(this, currentBoxStatus);
                if (!shouldAlienBefore)
                {
                    shouldDrawBefore = false;
                }
                var shouldAlienAfter = BorderPainter.IsAllLaidOut(currentBoxStatus);
                if (!shouldAlienAfter)
                {
                    shouldDrawAfter = false;
                }
            }



            var localRect = new RectangleF(0, 0, Size.Width, Size.Height);

            if (bgColor.A != Color.Transparent.A)
            {
                using (var brush = context.Canvas.CreateSolidBrush(bgColor))
                {
                    context.Canvas.FillRectangle(brush, localRect);
                }
            }

            var overFlow = ComputedStyle().GetPropertyValue("overflow");
            var bAddedClip = false;
            // overflow: hidden clips the children to the cell in a separate state, popped before
            // the borders so they are not clipped.
            if (!string.IsNullOrEmpty(overFlow))
            {
                if ("hidden".Equals(overFlow, StringComparison.InvariantCultureIgnoreCase))
                {
                    bAddedClip = true;
                    context.Canvas.PushState();
                    context.Canvas.IntersectClip(localRect);
                }
            }

            // Index into currentBoxStatus.Children; each nested box with its own sorted children
            // takes the next entry in order.
            var rightIndex = 0;
            for (int i = 0; i < SortedChildren.Count; i++)
            {
                var box = SortedChildren[i] as IPageBreakSettings;
                // This branch is checked before the StartIndex/EndIndex range, so such nested
                // boxes draw even outside that range, as long as status entries remain.
                if (box != null && box.SortedChildren.Count > 0 && currentBoxStatus.HasChildren && currentBoxStatus.Children.Count > rightIndex)
                {
                    // The shared tracker is pointed at the child's status for the call and reset
                    // afterwards, so the following children see this cell's status again.
                    content.CurrentBoxStatus = content.CurrentBoxStatus.Children[rightIndex];
                    ((LayoutBox2)box).Draw(context, content);
                    rightIndex++;
                    content.CurrentBoxStatus = currentBoxStatus;
                }
                else if (i < currentBoxStatus.StartIndex)
                {
                    continue;
                }
                else if (i > currentBoxStatus.EndIndex && currentBoxStatus.Status != BoxLayoutStatus.All)
                {
                    continue;
                }
                else
                {
                    // Children within the range draw completely, with a fresh tracker that keeps
                    // only the page number.
                    var childContent = new BoxStatusTracker()
                    {
                        CurrentBoxStatus = new LayoutBox(0, -1, int.MaxValue, BoxLayoutStatus.All),
                        CurrentPageNumber = content.CurrentPageNumber
                    };
                    SortedChildren[i].Draw(context, childContent);
                }
            }

            if (bAddedClip)
                context.Canvas.PopState();

            // Borders are painted after the children so they lie on top of the content.
            if (ruw.ruy == false)
                DrawBorders(context, localRect, shouldDrawBefore, shouldDrawAfter);


            context.Canvas.PopState();
        }

        #region 绘制边框
        /// <summary>
        /// Decides between separated and collapsed borders and paints the four edges in order top,
        /// bottom, right, left, so at shared corners the later edges paint over the earlier ones.
        /// </summary>
        private void DrawBorders(GraphicsRenderContext context, RectangleF localRect, bool shouldDrawBefore, bool shouldDrawAfter)
        {
            var borderCollapse = false;
            var table = Table;
            if (table != null)
                borderCollapse = !table.Spacing.rvr;

            var cell = CellBorderInfo.FromCell(this);
            // No border info means the cell has no valid column index, so no border is drawn at
            // all.
            if (cell == null)
                return;

            BorderOffsets? draw = null;
            if (borderCollapse)
            {
                // In collapsed mode the offsets come from the neighbouring table parts: the first
                // spanned column's RightOffset, the last spanned column's GapAfter, the first
                // spanned row's ChildTop and the last spanned row's ChildSpacing.
                if (columnIndex >= 0 && columnIndex < Table.Columns.Count)
                {
                    var left = Table.Columns[columnIndex] as InlineBox;
                    var right = Table.Columns[columnIndex + colSpan - 1] as InlineBox;
                    draw = new BorderOffsets
                    {
                        Left = left.RightOffset,
                        Right = right.GapAfter,
                        Top = TableBox.elg(Table, rowIndex).ChildTop,
                        Bottom = TableBox.elg(Table, rowIndex + rowSpan - 1).ChildSpacing
                    };
                }
                else
                {
                    // Without a usable column index, collapse is switched off so the edge methods
                    // never read draw.Value.
                    borderCollapse = false;
                }
            }

            if (shouldDrawBefore)
                DrawTop(context, localRect, cell.Top, cell.MaxWidths, draw, borderCollapse);


            if (shouldDrawAfter)
                DrawBottom(context, localRect, cell.Bottom, cell.MaxWidths, draw, borderCollapse);


            DrawRight(context, localRect, cell.Right, cell.MaxWidths, draw, borderCollapse);

            DrawLeft(context, localRect, cell.Left, cell.MaxWidths, draw, borderCollapse);
        }

        /// <summary>
        /// In collapsed mode the edge is drawn only when this cell beat the cell above. The line
        /// then moves outward by max(offset, w/2) + w/2: offset 10 and width 30 give 15 + 15 = 30
        /// above the cell. A corner this edge wins extends the end by max(offset, c/2) + c/2;
        /// otherwise it extends by max(offset, c/2) - c/2, which is 0 when the offset is no more
        /// than c/2.
        /// </summary>
        private void DrawTop(GraphicsRenderContext context, RectangleF localRect, BorderJoin output, CornerWidths maxWidths, BorderOffsets? draw, bool borderCollapse)
        {
            if (borderCollapse)
            {
                if (!output.UseTarget)
                    return;
            }

            var point1 = localRect.Location;
            var point2 = new PointF(localRect.Right, localRect.Y);

            var borderColor = ruw.egs[(int)BoxSide.Top];
            var borderStyle = ruw.egt[(int)BoxSide.Top];
            var borderWidth = ruw.egr[(int)BoxSide.Top];
            // A zero width draws nothing in either mode.
            if (borderWidth == 0)
                return;

            if (borderCollapse)
            {
                point1.Y -= Math.Max(draw.Value.Top, borderWidth / 2) + borderWidth / 2;
                point2.Y = point1.Y;

                if (output.UseBefore)
                    point1.X -= Math.Max(draw.Value.Left, maxWidths.LeftTop / 2) + maxWidths.LeftTop / 2;
                else
                    point1.X -= Math.Max(draw.Value.Left, maxWidths.LeftTop / 2) - maxWidths.LeftTop / 2;

                if (output.UseAfter)
                    point2.X += Math.Max(draw.Value.Right, maxWidths.RightTop / 2) + maxWidths.RightTop / 2;
                else
                    point2.X += Math.Max(draw.Value.Right, maxWidths.RightTop / 2) - maxWidths.RightTop / 2;


                // In collapsed mode, inset is drawn as ridge and outset as groove; the same swap
                // is made on every edge.
                if (borderStyle == BorderStyle.Inset)
                    borderStyle = BorderStyle.Ridge;
                else if (borderStyle == BorderStyle.Outset)
                    borderStyle = BorderStyle.Groove;
            }

            BorderPainter.DrawBottomBorder(point1,
                point2,
           borderWidth,
           borderColor,
           borderStyle,
           context.Canvas,
           false);
        }

        /// <summary>
        /// Right edge, drawn in collapsed mode only when it beats the left edge of the cell to the
        /// right. It moves right by max(offset, w/2) + w/2, and its ends use the TopRight and
        /// BottomRight corner widths in the same way as the top edge.
        /// </summary>
        private void DrawRight(GraphicsRenderContext context, RectangleF localRect, BorderJoin output, CornerWidths maxWidths, BorderOffsets? draw, bool borderCollapse)
        {
            if (borderCollapse)
            {
                if (!output.UseTarget)
                    return;
            }

            var point1 = new PointF(localRect.Right, localRect.Y);
            var point2 = new PointF(localRect.Right, localRect.Bottom);


            var borderColor = ruw.egs[(int)BoxSide.Right];
            var borderStyle = ruw.egt[(int)BoxSide.Right];
            var borderWidth = ruw.egr[(int)BoxSide.Right];
            if (borderWidth == 0)
                return;

            if (borderCollapse)
            {
                point1.X += Math.Max(draw.Value.Right, borderWidth / 2) + borderWidth / 2;
                point2.X = point1.X;

                if (output.UseBefore)
                    point1.Y -= Math.Max(draw.Value.Top, maxWidths.TopRight / 2) + maxWidths.TopRight / 2;
                else
                    point1.Y -= Math.Max(draw.Value.Top, maxWidths.TopRight / 2) - maxWidths.TopRight / 2;

                if (output.UseAfter)
                    point2.Y += Math.Max(draw.Value.Bottom, maxWidths.BottomRight / 2) + maxWidths.BottomRight / 2;
                else
                    point2.Y += Math.Max(draw.Value.Bottom, maxWidths.BottomRight / 2) - maxWidths.BottomRight / 2;


                if (borderStyle == BorderStyle.Inset)
                    borderStyle = BorderStyle.Ridge;
                else if (borderStyle == BorderStyle.Outset)
                    borderStyle = BorderStyle.Groove;

            }



            BorderPainter.DrawLeftBorder(point1,
                point2,
       borderWidth,
       borderColor,
       borderStyle,
       context.Canvas,
       false);

        }

        /// <summary>
        /// Bottom edge, drawn in collapsed mode only when it beats the top edge of the cell below.
        /// It moves down by the last spanned row's offset rule, with ends sized from the LeftBottom
        /// and RightBottom corner widths.
        /// </summary>
        private void DrawBottom(GraphicsRenderContext context, RectangleF localRect, BorderJoin output, CornerWidths maxWidths, BorderOffsets? draw, bool borderCollapse)
        {
            if (borderCollapse)
            {
                if (!output.UseTarget)
                    return;
            }

            var point1 = new PointF(localRect.X, localRect.Bottom);
            var point2 = new PointF(localRect.Right, localRect.Bottom);


            var borderColor = ruw.egs[(int)BoxSide.Bottom];
            var borderStyle = ruw.egt[(int)BoxSide.Bottom];
            var borderWidth = ruw.egr[(int)BoxSide.Bottom];
            if (borderWidth == 0)
                return;

            if (borderCollapse)
            {
                point1.Y += Math.Max(draw.Value.Bottom, borderWidth / 2) + borderWidth / 2;
                point2.Y = point1.Y;

                if (output.UseBefore)
                    point1.X -= Math.Max(draw.Value.Left, maxWidths.LeftBottom / 2) + maxWidths.LeftBottom / 2;
                else
                    point1.X -= Math.Max(draw.Value.Left, maxWidths.LeftBottom / 2) - maxWidths.LeftBottom / 2;

                if (output.UseAfter)
                    point2.X += Math.Max(draw.Value.Right, maxWidths.RightBottom / 2) + maxWidths.RightBottom / 2;
                else
                    point2.X += Math.Max(draw.Value.Right, maxWidths.RightBottom / 2) - maxWidths.RightBottom / 2;


                if (borderStyle == BorderStyle.Inset)
                    borderStyle = BorderStyle.Ridge;
                else if (borderStyle == BorderStyle.Outset)
                    borderStyle = BorderStyle.Groove;
            }


            BorderPainter.DrawTopBorder(point1,
                point2,
           borderWidth,
           borderColor,
           borderStyle,
           context.Canvas,
           false);
        }

        /// <summary>
        /// Left edge, drawn in collapsed mode only when it beats the right edge of the cell to the
        /// left. It moves left by max(offset, w/2) + w/2, with ends sized from the TopLeft and
        /// BottomLeft corner widths.
        /// </summary>
        private void DrawLeft(GraphicsRenderContext context, RectangleF localRect, BorderJoin output, CornerWidths maxWidths, BorderOffsets? draw, bool borderCollapse)
        {
            if (borderCollapse)
            {
                if (!output.UseTarget)
                    return;
            }

            var point1 = localRect.Location;
            var point2 = new PointF(localRect.X, localRect.Bottom);


            var borderColor = ruw.egs[(int)BoxSide.Left];
            var borderStyle = ruw.egt[(int)BoxSide.Left];
            var borderWidth = ruw.egr[(int)BoxSide.Left];
            if (borderWidth == 0)
                return;

            if (borderCollapse)
            {
                point1.X -= Math.Max(draw.Value.Left, borderWidth / 2) + borderWidth / 2;
                point2.X = point1.X;

                if (output.UseBefore)
                    point1.Y -= Math.Max(draw.Value.Top, maxWidths.TopLeft / 2) + maxWidths.TopLeft / 2;
                else
                    point1.Y -= Math.Max(draw.Value.Top, maxWidths.TopLeft / 2) - maxWidths.TopLeft / 2;

                if (output.UseAfter)
                    point2.Y += Math.Max(draw.Value.Bottom, maxWidths.BottomLeft / 2) + maxWidths.BottomLeft / 2;
                else
                    point2.Y += Math.Max(draw.Value.Bottom, maxWidths.BottomLeft / 2) - maxWidths.BottomLeft / 2;


                if (borderStyle == BorderStyle.Inset)
                    borderStyle = BorderStyle.Ridge;
                else if (borderStyle == BorderStyle.Outset)
                    borderStyle = BorderStyle.Groove;
            }



            BorderPainter.DrawRightBorder(point1,
                point2,
           borderWidth,
           borderColor,
           borderStyle,
           context.Canvas,
           false);
        }
        #endregion

        /// <summary>
        /// Minimal tracker handed to children drawn in full, so they do not change the status
        /// shared by this cell.
        /// </summary>
        private sealed class BoxStatusTracker : IBoxStatusTracker
        {
            #region Properties

            public LayoutBox CurrentBoxStatus { get; set; }

            public int CurrentPageNumber { get; set; }

            #endregion Properties 
        }

        /// <summary>
        /// The four edges of one cell as seen from a given grid position, after spanned interior
        /// edges have been suppressed.
        /// </summary>
        private struct CellBorders
        {
            public BorderElement Top { get; set; }
            public BorderElement Right { get; set; }
            public BorderElement Bottom { get; set; }
            public BorderElement Left { get; set; }
        }

        /// <summary>
        /// Per-side distances from the neighbouring table parts, used to move collapsed borders
        /// outward.
        /// </summary>
        private struct BorderOffsets
        {
            public float Top { get; set; }
            public float Right { get; set; }
            public float Bottom { get; set; }
            public float Left { get; set; }
        }

        /// <summary>
        /// Widest border meeting each end of each edge, named edge first: RightTop is the top end
        /// of the right edge.
        /// </summary>
        private struct CornerWidths
        {
            public float TopLeft { get; set; }
            public float TopRight { get; set; }
            public float RightTop { get; set; }
            public float RightBottom { get; set; }
            public float BottomLeft { get; set; }
            public float BottomRight { get; set; }
            public float LeftTop { get; set; }
            public float LeftBottom { get; set; }
        }

        /// <summary>
        /// For one edge: UseBefore and UseAfter say whether it wins the corner at its start and
        /// end, and UseTarget whether it beats the neighbour across it. The constructor takes them
        /// in the order before, target, after.
        /// </summary>
        private struct BorderJoin
        {
            public readonly bool UseBefore;
            public readonly bool UseAfter;
            public readonly bool UseTarget;

            public BorderJoin(bool useBefore, bool useTarget, bool useAfter)
            {
                UseBefore = useBefore;
                UseTarget = useTarget;
                UseAfter = useAfter;
            }
        }

        /// <summary>
        /// Result of comparing one cell's borders with those of its eight neighbours for collapsed
        /// drawing.
        /// </summary>
        private class CellBorderInfo
        {
            #region Properties

            public BorderJoin Top { get; set; }

            public BorderJoin Right { get; set; }

            public BorderJoin Bottom { get; set; }

            public BorderJoin Left { get; set; }

            public CornerWidths MaxWidths { get; set; }

            #endregion Properties 

            #region Methods

            /// <summary>
            /// Returns null when the cell's column index is outside the table, which makes
            /// DrawBorders skip the borders.
            /// </summary>
            public static CellBorderInfo FromCell(TableCell2 cell)
            {
                if (cell.ColumnIndex < 0 || cell.ColumnIndex >= cell.Table.Columns.Count)
                    return null;

                //get the borders of the cell and of its neighbours
                var currentCell = GetBorders(cell.Table, cell.ColumnIndex, cell.RowIndex);
                var cellTop = GetBorders(cell.Table, cell.ColumnIndex, cell.RowIndex - 1);
                // Diagonal neighbours: rightCellBefore is up-left, rightCellAfter up-right,
                // rightCellBelow down-left and rightCellBottom down-right, despite their names.
                var rightCellBefore = GetBorders(cell.Table, cell.ColumnIndex - 1, cell.RowIndex - 1);
                var rightCellAfter = GetBorders(cell.Table, cell.ColumnIndex + 1, cell.RowIndex - 1);
                var cellRight = GetBorders(cell.Table, cell.ColumnIndex + 1, cell.RowIndex);
                var cellBottom = GetBorders(cell.Table, cell.ColumnIndex, cell.RowIndex + 1);
                var rightCellBelow = GetBorders(cell.Table, cell.ColumnIndex - 1, cell.RowIndex + 1);
                var rightCellBottom = GetBorders(cell.Table, cell.ColumnIndex + 1, cell.RowIndex + 1);
                var cellLeft = GetBorders(cell.Table, cell.ColumnIndex - 1, cell.RowIndex);

                var result = new CellBorderInfo();

                // Each corner test compares the edge with every other edge meeting at that corner,
                // ignoring hidden ones; the target test compares it only with the facing edge, and
                // there hidden edges count.
                result.Top = new BorderJoin(
                    IsDominant(currentCell?.Top, true, currentCell?.Left, cellTop?.Left, cellTop?.Bottom, cellLeft?.Top, cellLeft?.Right, rightCellBefore?.Right, rightCellBefore?.Bottom),
                    IsDominant(currentCell?.Top, false, cellTop?.Bottom),
                    IsDominant(currentCell?.Top, true, currentCell?.Right, cellTop?.Right, cellTop?.Bottom, cellRight?.Top, cellRight?.Left, rightCellAfter?.Left, rightCellAfter?.Bottom));
                result.Right = new BorderJoin(
                    IsDominant(currentCell?.Right, true, currentCell?.Top, cellRight?.Top, cellRight?.Left, cellTop?.Right, cellTop?.Bottom, rightCellAfter?.Left, rightCellAfter?.Bottom),
                    IsDominant(currentCell?.Right, false, cellRight?.Left),
                    IsDominant(currentCell?.Right, true, currentCell?.Bottom, cellRight?.Bottom, cellRight?.Left, cellBottom?.Top, cellBottom?.Right, rightCellBottom?.Left, rightCellBottom?.Top));
                result.Bottom = new BorderJoin(
                    IsDominant(currentCell?.Bottom, true, currentCell?.Left, cellBottom?.Left, cellBottom?.Top, cellLeft?.Bottom, cellLeft?.Right, rightCellBelow?.Right, rightCellBelow?.Top),
                    IsDominant(currentCell?.Bottom, false, cellBottom?.Top),
                    IsDominant(currentCell?.Bottom, true, currentCell?.Right, cellBottom?.Right, cellBottom?.Top, cellRight?.Bottom, cellRight?.Left, rightCellBottom?.Left, rightCellBottom?.Top));

                result.Left = new BorderJoin(
                    IsDominant(currentCell?.Left, true, currentCell?.Top, cellLeft?.Top, cellLeft?.Right, cellTop?.Left, cellTop?.Bottom, rightCellBefore?.Right, rightCellBefore?.Bottom),
                    IsDominant(currentCell?.Left, false, cellLeft?.Right),
                    IsDominant(currentCell?.Left, true, currentCell?.Bottom, cellBottom?.Left, cellBottom?.Top, cellLeft?.Bottom, cellLeft?.Right, rightCellBelow?.Right, rightCellBelow?.Top));




                // Corner widths take the four edges that meet in a line or cross at each end: the
                // edge itself, the facing edge, and the parallel edges of the side and diagonal
                // neighbours there.
                result.MaxWidths = new CornerWidths
                {
                    TopLeft = MaxOf(currentCell?.Top.Width, cellTop?.Bottom.Width, cellLeft?.Top.Width, rightCellBefore?.Bottom.Width),
                    TopRight = MaxOf(currentCell?.Top.Width, cellTop?.Bottom.Width, cellRight?.Top.Width, rightCellAfter?.Bottom.Width),
                    RightTop = MaxOf(currentCell?.Right.Width, cellRight?.Left.Width, cellTop?.Right.Width, rightCellAfter?.Left.Width),
                    RightBottom = MaxOf(currentCell?.Right.Width, cellRight?.Left.Width, cellBottom?.Right.Width, rightCellBottom?.Left.Width),
                    BottomLeft = MaxOf(currentCell?.Bottom.Width, cellBottom?.Top.Width, cellLeft?.Bottom.Width, rightCellBelow?.Top.Width),
                    BottomRight = MaxOf(currentCell?.Bottom.Width, cellBottom?.Top.Width, cellRight?.Bottom.Width, rightCellBottom?.Top.Width),
                    LeftTop = MaxOf(currentCell?.Left.Width, cellLeft?.Right.Width, cellTop?.Left.Width, rightCellBefore?.Right.Width),
                    LeftBottom = MaxOf(currentCell?.Left.Width, cellLeft?.Right.Width, cellBottom?.Left.Width, rightCellBelow?.Right.Width)
                };




                return result;
            }

            #endregion Methods 
        }
        #endregion Methods 
    }
}
