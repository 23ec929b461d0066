/*
 * Lays out and paints a table from a styled element. The boxes produced for the element's children
 * are sorted into a caption, a list of rows or row groups, and a list of column boxes, and the
 * column list is padded to the widest row, counting cells carried down by row spans. Measuring
 * runs the fixed or automatic table layout engine, stacks the caption and rows vertically, and
 * stretches each column over the rows' band. ResolveHorizontalBorders, which then calls
 * ResolveVerticalBorders, settles competing table, column, row and cell borders and stores half
 * widths on columns and rows; GetRowSpanHeight later reads those values. Drawing paints only the
 * fragment that the supplied layout status covers, and Children, Columns, SortedChildren and
 * CurrentOffset are computed lazily and cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Besides measuring and drawing the table, exposes orphans, widows and before, after and
    /// inside page-break rules, all read once from the computed style in the constructor.
    /// </summary>
    internal class TableBox : SortedContainerBox, ILayoutBox, IPageBreakRules
    {
        /// <summary>
        /// Resolved margins, paddings and border widths, styles and colors of the table, indexed
        /// top, right, bottom, left (0 to 3), as the spacing helpers read them.
        /// </summary>
        private BoxStyle style;
        private TableBorderSpacing borderSpacing;
        /// <summary>
        /// First caption box met while building children; it is measured, placed and drawn apart
        /// from the rows.
        /// </summary>
        private InlineBlockLayout caption;
        /// <summary>
        /// Per-side half border widths, written only by UpdateHalfBorderWidth when
        /// BorderSpacing.IsCollapsed is false; the spacing helpers then use these instead of full
        /// padding and border.
        /// </summary>
        private float[] halfBorderWidths;
        /// <summary>
        /// Rows and row groups in table order; null until BuildChildren first runs, which Children,
        /// HasChildren and MeasureContent all trigger.
        /// </summary>
        private IList<LayoutBox2> children;
        private IList<LayoutBox2> columns;
        /// <summary>
        /// Result of the last MeasureContent, returned by Size.
        /// </summary>
        private SizeF size;
        private PageBreak pageBreakBefore;
        private PageBreak pageBreakAfter;
        /// <summary>
        /// Cache for SortedChildren; built on first read and not rebuilt afterwards.
        /// </summary>
        private List<LayoutBox2> sortedChildren;
        /// <summary>
        /// Cached absolute offset; PointF.Empty stands for not yet computed.
        /// </summary>
        private PointF currentOffset = PointF.Empty;
        /// <summary>
        /// Default of 2 for both minimums stays when the style gives no usable orphans or widows
        /// value.
        /// </summary>
        private int orphanMinimum = 2;
        private int widowMinimum = 2;
        /// <summary>
        /// Stays Avoid unless the style sets page-break-inside to auto.
        /// </summary>
        private PageBreak pageBreakInside = PageBreak.Avoid;

        public TableBox(StyledElement element, ILayoutBox container, BoxType boxType, RenderContext context)
            : base(IBoxContent.Create(element), container, boxType, context)
        {
            ICssStyleDeclaration computedStyle = ComputedStyle();
            ExtractBackgroundUrl(computedStyle);
            style = new BoxStyle(computedStyle, this);
            borderSpacing = new TableBorderSpacing(computedStyle);
            // All four half widths start at zero and only border resolution raises them.
            halfBorderWidths = new float[4];
            ReadPageBreakRules(computedStyle);
        }

        /// <summary>
        /// Space handed to each row when measuring: MaxSize reduced by the leading and trailing
        /// spacing on both axes.
        /// </summary>
        public SizeF ChildSize
        {
            get
            {
                SizeF childSize = MaxSize;
                SizeF leading = GetLeadingSpacing();
                SizeF trailing = GetTrailingSpacing();
                childSize.Height -= leading.Height + trailing.Height;
                childSize.Width -= leading.Width + trailing.Width;
                return childSize;
            }
        }

        public SizeF MaxSize
        {
            get { return ComputeMaxSize(); }
        }

        /// <summary>
        /// Starts from the container's child size (zero without a container), lets a positive CSS
        /// width replace the width, then removes the leading and trailing horizontal spacing.
        /// Without an element the container size is returned as is, spacing not removed.
        /// </summary>
        private SizeF ComputeMaxSize()
        {
            SizeF maxSize = SizeF.Empty;
            ILayoutBox container = Container;
            if (container != null)
            {
                maxSize = container.ChildSize;
            }
            if (Content?.Element == null)
            {
                return maxSize;
            }
            ICssValue widthValue = ComputedStyle().GetPropertyCssValue("width");
            if (widthValue != null)
            {
                CssLengthValue lengthValue = widthValue as CssLengthValue;
                if (lengthValue != null)
                {
                    float width;
                    // Percentage widths resolve against the container's child width: 40% of 9000
                    // gives 9000 × 40 / 100 = 3600.
                    if (lengthValue.PrimitiveType == CssPrimitiveType.Percentage)
                    {
                        width = (float)(Container.ChildSize.Width * ((CssNumericValue)widthValue).GetFloatValue(CssPrimitiveType.Percentage));
                        width /= 100f;
                    }
                    else
                    {
                        width = FloatExtensions.FromPointsToTwips((float)lengthValue.GetFloatValue(CssPrimitiveType.Pt));
                    }
                    // A zero or negative result keeps the container width.
                    if (width > 0f)
                    {
                        maxSize.Width = width;
                    }
                }
            }
            maxSize.Width = maxSize.Width - GetLeadingSpacing().Width;
            maxSize.Width = maxSize.Width - GetTrailingSpacing().Width;
            return maxSize;
        }

        public ILayoutBox Parent
        {
            get { return Container; }
        }

        /// <summary>
        /// The first read builds the child lists; every later read returns the same list.
        /// </summary>
        public override IList<LayoutBox2> Children
        {
            get
            {
                BuildChildren();
                return children;
            }
        }

        /// <summary>
        /// Reading this also builds the children and pads the column list.
        /// </summary>
        public override bool HasChildren
        {
            get { return Children.Count > 0; }
        }

        /// <summary>
        /// Sorts the boxes produced for the element into the rows list, the column list and the
        /// caption, then pads Columns to the table's column count. The early return makes repeated
        /// calls from Children, HasChildren and MeasureContent do nothing after the first.
        /// </summary>
        protected virtual void BuildChildren()
        {
            if (children != null)
            {
                return;
            }
            children = new List<LayoutBox2>();
            if (Content.Element.FirstChild == null)
            {
                return;
            }
            BoxEnumerator enumerator = BoxEnumerator.Create(Content.Element.FirstChild, (ILayoutBox)this, false, RenderContext);
            // insertIndex marks where the next row goes. Inserts at index 0 move it forward, and
            // an InlineBlockBox is inserted without moving it, so rows found later land in front
            // of that box and it stays after them.
            int insertIndex = 0;
            while (enumerator.MoveNext())
            {
                LayoutBox2 box = enumerator.Current;
                if (box == null)
                {
                    continue;
                }
                // Only the first caption box is kept in this branch; later ones are dropped.
                if (box is InlineBlockLayout)
                {
                    if (caption == null)
                    {
                        caption = (InlineBlockLayout)box;
                    }
                }
                else if (box is InlineElementBox)
                {
                    // Children re-enters BuildChildren, which returns at once because the list is
                    // already assigned, so this inserts into the list being built; an
                    // InlineElementBox goes to the very front.
                    Children.Insert(0, box);
                    insertIndex++;
                }
                else if (box is InlineBlockBox)
                {
                    Children.Insert(insertIndex, box);
                }
                else if (box is InlineBox2)
                {
                    // Column boxes go to Columns, not Children; an InlineContentBox contributes
                    // its own children as columns.
                    Columns.Add(box);
                }
                else if (box is InlineContentBox)
                {
                    CollectionExtensions.AddRange<IList<LayoutBox2>, LayoutBox2>(Columns, ((InlineContentBox)box).Children);
                }
                else if (box is BlockBox || box is BlockContainerBox)
                {
                    Children.Insert(insertIndex, box);
                    insertIndex++;
                }
                else
                {
                    // Any other box starts an anonymous row, styled like the table, that collects
                    // it and the boxes after it until a recognised kind appears. That box is
                    // handled here, because the outer loop will not see it again.
                    bool rowPending = true;
                    BlockContainerBox looseRow = new BlockContainerBox(ComputedStyle(), (ILayoutBox)this, RenderContext);
                    looseRow.Children.Add(box);
                    while (enumerator.MoveNext())
                    {
                        box = enumerator.Current;
                        // A caption ends the row. Unlike the outer loop, it replaces any caption
                        // already found, and the row is appended at the end of Children rather
                        // than at insertIndex.
                        if (box is InlineBlockLayout)
                        {
                            looseRow.WrapLooseChildren();
                            caption = (InlineBlockLayout)box;
                            Children.Add(looseRow);
                            rowPending = false;
                            break;
                        }
                        if (box is InlineElementBox)
                        {
                            looseRow.WrapLooseChildren();
                            Children.Insert(insertIndex, looseRow);
                            insertIndex++;
                            rowPending = false;
                            Children.Insert(0, box);
                            insertIndex++;
                            break;
                        }
                        if (box is InlineBlockBox)
                        {
                            looseRow.WrapLooseChildren();
                            Children.Insert(insertIndex, looseRow);
                            insertIndex++;
                            rowPending = false;
                            Children.Insert(insertIndex, box);
                            break;
                        }
                        // A column box ends the gathering without placing the row; rowPending
                        // stays true, so the row is inserted below.
                        if (box is InlineBox2)
                        {
                            Columns.Add(box);
                            break;
                        }
                        if (box is BlockBox || box is BlockContainerBox)
                        {
                            looseRow.WrapLooseChildren();
                            Children.Insert(insertIndex, looseRow);
                            insertIndex++;
                            rowPending = false;
                            Children.Insert(insertIndex, box);
                            insertIndex++;
                            break;
                        }
                        // Anything unrecognised joins the anonymous row. InlineContentBox has no
                        // case here, so inside a loose run it becomes row content instead of
                        // supplying columns.
                        looseRow.Children.Add(box);
                    }
                    // Reached when the enumerator runs out or when a column box ended the
                    // gathering.
                    if (rowPending)
                    {
                        looseRow.WrapLooseChildren();
                        Children.Insert(insertIndex, looseRow);
                        insertIndex++;
                    }
                }
            }

            // The count starts from the first row's column spans. FindFirstRow looks only at the
            // first child, so the count is zero when that child is neither a row nor a row group.
            int columnCount = 0;
            BlockContainerBox firstRow = FindFirstRow(this);
            if (firstRow != null)
            {
                foreach (TableCell2 cell in firstRow.Children)
                {
                    columnCount += cell.ColumnSpan;
                }
            }
            // For any layout but fixed, every row is scanned and the widest wins, with cells of
            // RowSpan > 1 kept as (rows still covered, column span). Example: row 0 has a
            // rowspan-2 colspan-1 cell and a colspan-2 cell, so 3 and pending (1,1); row 1 has two
            // colspan-1 cells, so 2 + 1 = 3 and pending (0,1); the count is 3.
            string tableLayout = ComputedStyle().GetPropertyValue("table-layout");
            if (!"fixed".Equals(tableLayout, StringComparison.InvariantCultureIgnoreCase))
            {
                // GetRowIndex returns 0 when the last row is not found, null included, so at least
                // row 0 is visited.
                int rowCount = GetRowIndex(this, FindLastRow(this)) + 1;
                List<KeyValuePair<int, int>> pendingRowSpans = new List<KeyValuePair<int, int>>();
                for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
                {
                    BlockContainerBox row = GetRowAt(this, rowIndex);
                    if (row == null)
                    {
                        continue;
                    }
                    int rowColumns = 0;
                    for (int spanIndex = 0; spanIndex < pendingRowSpans.Count; spanIndex++)
                    {
                        // Used-up entries stay in the list with a count of zero and are skipped.
                        if (pendingRowSpans[spanIndex].Key > 0)
                        {
                            rowColumns += pendingRowSpans[spanIndex].Value;
                            pendingRowSpans[spanIndex] = new KeyValuePair<int, int>(pendingRowSpans[spanIndex].Key - 1, pendingRowSpans[spanIndex].Value);
                        }
                    }
                    foreach (TableCell2 cell in row.Children)
                    {
                        rowColumns += cell.ColumnSpan;
                        if (cell.RowSpan > 1)
                        {
                            pendingRowSpans.Add(new KeyValuePair<int, int>(cell.RowSpan - 1, cell.ColumnSpan));
                        }
                    }
                    columnCount = Math.Max(rowColumns, columnCount);
                }
            }
            // Default column boxes fill the gap, so each index below the count has an entry;
            // surplus columns already present are kept.
            while (Columns.Count < columnCount)
            {
                Columns.Add(new InlineBox2((ILayoutBox)this, RenderContext));
            }
        }

        /// <summary>
        /// Resolves the CSS width, capped at MaxSize.Width. The result is the max width when no
        /// width is set, a percentage of the container's child width, -1 for auto (kept unless the
        /// max width is lower), or otherwise the value's absolute length.
        /// </summary>
        internal float SpecifiedWidth
        {
            get
            {
                float maxWidth = MaxSize.Width;
                float width = maxWidth;
                ICssValue widthValue = ComputedStyle().GetPropertyCssValue("width");
                if (widthValue == null)
                {
                    return width;
                }
                if (((CssNumericValue)widthValue).PrimitiveType == CssPrimitiveType.Percentage)
                {
                    width = (float)(Container.ChildSize.Width * ((CssNumericValue)widthValue).GetFloatValue(CssPrimitiveType.Percentage));
                    width /= 100f;
                }
                else if ("auto".Equals(widthValue.CssText, StringComparison.InvariantCultureIgnoreCase))
                {
                    width = -1f;
                }
                else
                {
                    width = ((CssNumericValue)widthValue).GetAbsoluteValue();
                }
                if (maxWidth < width)
                {
                    width = maxWidth;
                }
                return width;
            }
        }

        /// <summary>
        /// Container child width minus the left and right margins, borders and paddings, in either
        /// border mode. Example: 10000 minus margins 100 + 100, borders 20 + 20 and paddings 50 +
        /// 50 leaves 9660.
        /// </summary>
        internal float AvailableWidth
        {
            get
            {
                return Container.ChildSize.Width - (style.margins[3] + style.margins[1] + style.borderWidths[3] + style.borderWidths[1] + style.paddings[3] + style.paddings[1]);
            }
        }

        internal bool HasSpecifiedWidth
        {
            get
            {
                ICssValue widthValue = ComputedStyle().GetPropertyCssValue("width");
                return widthValue != null && !"auto".Equals(widthValue.CssText, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        internal TableBorderSpacing BorderSpacing
        {
            get { return borderSpacing; }
        }

        /// <summary>
        /// Created on first read and filled by BuildChildren; MeasureContent iterates it as
        /// InlineBox2, and border resolution indexes it by cell column.
        /// </summary>
        internal IList<LayoutBox2> Columns
        {
            get
            {
                if (columns == null)
                {
                    columns = new List<LayoutBox2>();
                }
                return columns;
            }
        }

        /// <summary>
        /// Only the first child is asked, because the loop returns on its first pass; a table
        /// without children never forces a split.
        /// </summary>
        public override bool ForceToSplit(float height)
        {
            foreach (LayoutBox2 child in Children)
            {
                return child.ForceToSplit(height);
            }
            return false;
        }

        /// <summary>
        /// Left (width) and top (height) space in front of the content. The margin always counts.
        /// With IsCollapsed true the full padding and border are added, otherwise only the half
        /// border widths. An empty style gives zero. Example: margin 10, padding 5 and border 2
        /// give 17 when IsCollapsed.
        /// </summary>
        internal SizeF GetLeadingSpacing()
        {
            if (style.IsEmpty)
            {
                return SizeF.Empty;
            }
            SizeF spacing = SizeF.Empty;
            spacing.Width += style.margins[3];
            spacing.Height += style.margins[0];
            if (BorderSpacing.IsCollapsed)
            {
                spacing.Width += style.paddings[3];
                spacing.Height += style.paddings[0];
                spacing.Width += style.borderWidths[3];
                spacing.Height += style.borderWidths[0];
            }
            else
            {
                spacing.Width += halfBorderWidths[3];
                spacing.Height += halfBorderWidths[0];
            }
            return spacing;
        }

        /// <summary>
        /// Mirror of GetLeadingSpacing for the right (width) and bottom (height) sides, indices 1
        /// and 2.
        /// </summary>
        internal SizeF GetTrailingSpacing()
        {
            if (style.IsEmpty)
            {
                return SizeF.Empty;
            }
            SizeF spacing = SizeF.Empty;
            spacing.Width += style.margins[1];
            spacing.Height += style.margins[2];
            if (BorderSpacing.IsCollapsed)
            {
                spacing.Width += style.paddings[1];
                spacing.Height += style.paddings[2];
                spacing.Width += style.borderWidths[1];
                spacing.Height += style.borderWidths[2];
            }
            else
            {
                spacing.Width += halfBorderWidths[1];
                spacing.Height += halfBorderWidths[2];
            }
            return spacing;
        }

        /// <summary>
        /// The table layout engine runs first, and its width is the starting width. The caption and
        /// rows are then stacked from the leading corner, and the columns are laid over the rows'
        /// band; the result adds the trailing spacing and is cached in size.
        /// </summary>
        protected override SizeF MeasureContent(SizeF availableSize)
        {
            BuildChildren();
            float height = 0f;
            float width;
            string tableLayout = ComputedStyle().GetPropertyValue("table-layout");
            if ("fixed".Equals(tableLayout, StringComparison.InvariantCultureIgnoreCase))
            {
                width = LayoutEngine2.LayoutFixedTable(this);
            }
            else
            {
                width = LayoutEngine2.LayoutAutomaticTable(this);
            }
            SizeF leading = GetLeadingSpacing();
            SizeF trailing = GetTrailingSpacing();
            float top = leading.Height;
            float left = leading.Width;
            bool captionAtBottom = false;
            // A top caption is measured at the engine width and placed above the rows. Its right
            // edge then replaces the running width, so later rows widen from the caption, not from
            // the engine result.
            if (caption != null)
            {
                string captionSide = caption.ComputedStyle().GetPropertyValue("caption-side");
                if ("bottom".Equals(captionSide, StringComparison.InvariantCultureIgnoreCase))
                {
                    captionAtBottom = true;
                }
                if (!captionAtBottom)
                {
                    SizeF captionSize = caption.Measure(new SizeF(width, availableSize.Height));
                    caption.Location = new PointF(left, top);
                    top += captionSize.Height;
                    height = top;
                    width = caption.Location.X + caption.Size.Width;
                }
            }
            // rowsTop is taken before the first vertical gap is added, so the columns' band begins
            // above that gap.
            float rowsTop = top;
            float verticalSpacing = 0f;
            float horizontalSpacing = 0f;
            // Gaps between rows and between columns apply only when IsCollapsed is true; otherwise
            // they stay zero.
            if (borderSpacing.IsCollapsed)
            {
                verticalSpacing = borderSpacing.VerticalSpacing;
                horizontalSpacing = borderSpacing.HorizontalSpacing;
            }
            top += verticalSpacing;
            // Example: leading top 10, gap 2 and two rows 20 high. Rows land at y 12 and 34,
            // height reaches 54, the closing gap makes 56, and each column is then 56 - 10 = 46
            // high.
            foreach (LayoutBox2 child in Children)
            {
                // Each row is measured against ChildSize with its location at the origin and is
                // placed only afterwards.
                child.Location = PointF.Empty;
                child.Measure(ChildSize);
                child.Location = new PointF(left, top);
                height = Math.Max(top + child.Size.Height, height);
                width = Math.Max(left + child.Size.Width, width);
                top += child.Size.Height + verticalSpacing;
            }
            // One more gap closes the band under the last row; rowsBottom is the band's lower
            // edge.
            height += verticalSpacing;
            float rowsBottom = height;
            // A bottom caption goes under the band, at the position after the last row's gap, and
            // widens the table only if it is wider.
            if (captionAtBottom)
            {
                SizeF captionSize = caption.Measure(new SizeF(width, availableSize.Height));
                caption.Location = new PointF(left, top);
                height += captionSize.Height;
                width = Math.Max(caption.Location.X + caption.Size.Width, width);
            }
            // Columns are placed left to right, one gap in from the left. Each sits at the band
            // top, is as tall as the band, and the position advances by its content width plus the
            // gap.
            float columnLeft = left + horizontalSpacing;
            foreach (InlineBox2 column in Columns)
            {
                column.Location = new PointF(columnLeft, rowsTop);
                column.SetContentHeight(rowsBottom - rowsTop);
                columnLeft += column.ContentWidth + horizontalSpacing;
            }
            size = new SizeF(width + trailing.Width, height + trailing.Height);
            return size;
        }

        public override SizeF Size
        {
            get { return size; }
        }

        /// <summary>
        /// Paints the part of the table that the current status covers, in the table's own
        /// coordinates. Nothing is drawn when the status is Complete or the enum default. Canvas
        /// state is pushed and popped around the work, and statusHolder.CurrentBoxStatus is swapped
        /// per child and put back before returning.
        /// </summary>
        public override void Draw(GraphicsRenderContext context, IBoxStatusHolder statusHolder)
        {
            if (statusHolder.CurrentBoxStatus.Status == BoxLayoutStatus.Complete || statusHolder.CurrentBoxStatus.Status == default(BoxLayoutStatus))
            {
                return;
            }
            RectangleF bounds = new RectangleF(Location, Size);
            context.Canvas.PushState();
            // Prepending the translation makes all later drawing relative to the table's top-left
            // corner.
            context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, bounds.Location.X, bounds.Location.Y, MatrixOrderEx.Prepend);
            ICssStyleDeclaration computedStyle = ComputedStyle();
            ICssValue backgroundValue = computedStyle.GetPropertyCssValue("background-color");
            Color backgroundColor = Color.Transparent;
            if (backgroundValue != null)
            {
                backgroundColor = HtmlBox.GetColor(backgroundValue);
            }
            // When sorted children exist, the two BorderPainter checks decide whether this
            // fragment holds the start and the end of the table; a table without children is one
            // whole fragment.
            bool isFirstFragment = true;
            bool isLastFragment = true;
            LayoutBox status = statusHolder.CurrentBoxStatus;
            if (SortedChildren.Count > 0)
            {
                if (!BorderPainter.IsLayoutExhausted(this, status))
                {
                    isFirstFragment = false;
                }
                if (!BorderPainter.HasAllBoxesStatus(status))
                {
                    isLastFragment = false;
                }
            }
            RectangleF area = new RectangleF(0f, 0f, Size.Width, Size.Height);
            // A continued fragment begins at the first child not yet laid out. That child's Y plus
            // the Y of each container up to this table gives the offset inside the table. Example:
            // Size.Height 500 and offset 200 give an area from 200, 300 high.
            if (!isFirstFragment)
            {
                LayoutBox2 firstChild = BorderPainter.FindFirstUnlaidChild(this, status);
                float offset = firstChild.Location.Y;
                for (firstChild = firstChild.Container as LayoutBox2; firstChild != null; firstChild = firstChild.Container as LayoutBox2)
                {
                    if (ReferenceEquals(firstChild, this))
                    {
                        break;
                    }
                    offset += firstChild.Location.Y;
                }
                area.Y += offset;
                area.Height -= offset;
            }
            // A fragment that does not end the table is cut at the bottom of the last child to be
            // laid out, found the same way. Continuing the example, a bottom of 350 leaves 300 -
            // (500 - 350) = 150, so the area covers 200 to 350.
            if (!isLastFragment)
            {
                LayoutBox2 lastChild = BorderPainter.FindLastUnlaidChild(this, status);
                float bottom = lastChild.Location.Y;
                bottom += lastChild.Size.Height;
                for (lastChild = lastChild.Container as LayoutBox2; lastChild != null; lastChild = lastChild.Container as LayoutBox2)
                {
                    if (ReferenceEquals(lastChild, this))
                    {
                        break;
                    }
                    bottom += lastChild.Location.Y;
                }
                area.Height = area.Height - (Size.Height - bottom);
            }
            // Left and right margins always apply. The top margin applies only on the first
            // fragment and the bottom margin only on the last, so a split table has no margin at
            // the cut.
            if (!style.IsEmpty)
            {
                area.X += style.margins[3];
                area.Y = area.Y + (isFirstFragment ? style.margins[0] : 0f);
                area.Width -= style.margins[1] + style.margins[3];
                area.Height = area.Height - ((isLastFragment ? style.margins[2] : 0f) + (isFirstFragment ? style.margins[0] : 0f));
            }
            // A background image takes precedence over the color, and its repeat mode comes from
            // background-repeat.
            if (!string.IsNullOrEmpty(BackgroundImageUrl))
            {
                IImageLocatorService imageService = RenderContext.ImageService;
                BackgroundRepeatOption repeat = BackgroundParser.ParseBackgroundRepeat(computedStyle.GetPropertyCssValue("background-repeat").CssText);
                RenderHelpers2.FillBackground(BorderPainter.GetImage(imageService, BackgroundImageUrl), context.Canvas, area, repeat, null, null);
            }
            else if (backgroundColor.A != Color.Transparent.A)
            {
                using (BrushEx brush = context.Canvas.CreateSolidBrush(backgroundColor))
                {
                    context.Canvas.FillRectangle(brush, area);
                }
            }
            // statusIndex walks status.Children in step with the children that implement
            // IPageBreakRules. Each of those children draws with its own nested status, and the
            // table's status is restored right after.
            int statusIndex = 0;
            for (int childIndex = 0; childIndex < SortedChildren.Count; childIndex++)
            {
                IPageBreakRules breakableChild = SortedChildren[childIndex] as IPageBreakRules;
                if (breakableChild != null && status.HasChildren && status.Children.Count > statusIndex)
                {
                    statusHolder.CurrentBoxStatus = statusHolder.CurrentBoxStatus.Children[statusIndex];
                    ((LayoutBox2)breakableChild).Draw(context, statusHolder);
                    statusIndex++;
                    statusHolder.CurrentBoxStatus = status;
                }
                else if (childIndex >= status.StartIndex && (childIndex <= status.EndIndex || status.Status == BoxLayoutStatus.All))
                {
                    DrawContext childContext = new DrawContext
                    {
                        CurrentBoxStatus = new LayoutBox(0, -1, int.MaxValue, BoxLayoutStatus.All),
                        CurrentPageNumber = statusHolder.CurrentPageNumber
                    };
                    SortedChildren[childIndex].Draw(context, childContext);
                }
            }
            // The table border is painted only when IsCollapsed is true, after the children, so it
            // lies over them.
            if (borderSpacing.IsCollapsed)
            {
                BorderRenderer2 borderRenderer = new BorderRenderer2(style, area, context.Canvas, isFirstFragment, isLastFragment);
                borderRenderer.ProcessDrawBorders();
            }
            // The caption is drawn last, with the table's own status still in the holder.
            if (caption != null)
            {
                caption.Draw(context, statusHolder);
            }
            statusHolder.CurrentBoxStatus = status;
            context.Canvas.PopState();
        }

        /// <summary>
        /// Returns the first row, descending into a leading row group. Only position 0 is examined,
        /// so an empty container or any other kind of box there yields null.
        /// </summary>
        internal static BlockContainerBox FindFirstRow(ILayoutBox container)
        {
            if (container.Children.Count > 0)
            {
                LayoutBox2 first = container.Children[0];
                if (first is BlockContainerBox)
                {
                    return first as BlockContainerBox;
                }
                if (first is BlockBox)
                {
                    return FindFirstRow((BlockBox)first);
                }
            }
            return null;
        }

        /// <summary>
        /// Mirror of FindFirstRow that follows the last child and descends into a trailing row
        /// group.
        /// </summary>
        internal static BlockContainerBox FindLastRow(ILayoutBox container)
        {
            if (container.Children.Count > 0)
            {
                LayoutBox2 last = container.Children[container.Children.Count - 1];
                if (last is BlockContainerBox)
                {
                    return last as BlockContainerBox;
                }
                if (last is BlockBox)
                {
                    return FindLastRow((BlockBox)last);
                }
            }
            return null;
        }

        /// <summary>
        /// Height covered by a cell spanning rowSpan rows from startRow. Each row adds its content
        /// height, each row after the first adds the gap and its ContentTop, each row but the last
        /// adds RowSpacing, and missing rows add nothing. Example: rows 20 and 30, RowSpacing 1,
        /// ContentTop 2, gap 4: 20 + 1 + 30 + 4 + 2 = 57.
        /// </summary>
        internal static float GetRowSpanHeight(ILayoutBox container, BlockContainerBox startRow, int rowSpan, float rowGap)
        {
            if (container == null || startRow == null || rowSpan <= 0)
            {
                return 0f;
            }
            float height = 0f;
            int startIndex = GetRowIndex(container, startRow);
            for (int rowIndex = startIndex; rowIndex < startIndex + rowSpan; rowIndex++)
            {
                BlockContainerBox row = GetRowAt(container, rowIndex);
                if (row != null)
                {
                    height += row.ContentHeight;
                    if (rowIndex > startIndex)
                    {
                        height += rowGap + row.ContentTop;
                    }
                    if (rowIndex < startIndex + rowSpan - 1)
                    {
                        height += row.RowSpacing;
                    }
                }
            }
            return height;
        }

        /// <summary>
        /// Maps a flat index to a row. Direct rows count one each; rows in a BlockBox group take
        /// the group's position plus their index among all the group's children, and the group then
        /// moves the position by one. With a three-row group first, its rows get 0, 1 and 2, a
        /// direct row after it gets 1, and the first match wins.
        /// </summary>
        internal static BlockContainerBox GetRowAt(ILayoutBox container, int index)
        {
            int position = 0;
            while (container.Children.Count > position)
            {
                LayoutBox2 child = container.Children[position];
                BlockContainerBox row = child as BlockContainerBox;
                if (row != null)
                {
                    if (position == index)
                    {
                        return row;
                    }
                    position++;
                }
                else
                {
                    BlockBox group = child as BlockBox;
                    if (group != null)
                    {
                        int nestedIndex = 0;
                        while (group.Children.Count > nestedIndex)
                        {
                            BlockContainerBox nestedRow = group.Children[nestedIndex] as BlockContainerBox;
                            if (nestedRow != null)
                            {
                                if (position + nestedIndex == index)
                                {
                                    return nestedRow;
                                }
                            }
                            nestedIndex++;
                        }
                        position++;
                    }
                    else
                    {
                        position++;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Inverse of GetRowAt with the same numbering. Returns 0 when the row is absent or null,
        /// which cannot be told apart from the first row.
        /// </summary>
        internal static int GetRowIndex(ILayoutBox container, BlockContainerBox row)
        {
            int position = 0;
            while (container.Children.Count > position)
            {
                LayoutBox2 child = container.Children[position];
                if (child is BlockContainerBox)
                {
                    if (ReferenceEquals(child, row))
                    {
                        return position;
                    }
                    position++;
                }
                else
                {
                    BlockBox group = child as BlockBox;
                    if (group != null)
                    {
                        int nestedIndex = 0;
                        while (group.Children.Count > nestedIndex)
                        {
                            LayoutBox2 nestedChild = group.Children[nestedIndex];
                            if (nestedChild is BlockContainerBox)
                            {
                                if (ReferenceEquals(nestedChild, row))
                                {
                                    return position + nestedIndex;
                                }
                            }
                            nestedIndex++;
                        }
                        position++;
                    }
                    else
                    {
                        position++;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Settles the left and right border of each cell that has spacing, then runs
        /// ResolveVerticalBorders. On an outer edge the table border contests the column's, the
        /// winner contests the row's, then the cell's; a stronger candidate is copied into the cell
        /// and ApplyBaseSpacing runs. Inner edges contest only the column's border.
        /// </summary>
        internal void ResolveHorizontalBorders()
        {
            // Rows are flattened in order: direct rows, plus every child of each BlockBox group.
            ArrayList rows = new ArrayList();
            foreach (LayoutBox2 child in Children)
            {
                if (child is BlockContainerBox)
                {
                    rows.Add(child);
                }
                else if (child is BlockBox)
                {
                    foreach (LayoutBox2 nestedRow in ((BlockBox)child).Children)
                    {
                        rows.Add(nestedRow);
                    }
                }
            }
            for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
            {
                BlockContainerBox row = rows[rowIndex] as BlockContainerBox;
                for (int cellIndex = 0; cellIndex < row.Children.Count; cellIndex++)
                {
                    TableCell2 cell = row.Children[cellIndex] as TableCell2;
                    if (((HtmlBox)cell).Spacing.IsEmpty)
                    {
                        continue;
                    }
                    InlineBox2 column = Columns[cell.ColumnIndex] as InlineBox2;
                    BorderSegment cellBorder = new BorderSegment(((HtmlBox)cell).Spacing, BoxSide.Left);
                    BorderSegment columnBorder = new BorderSegment(column.Style, BoxSide.Left);
                    if (cell.ColumnIndex == 0)
                    {
                        BorderSegment tableBorder = new BorderSegment(style, BoxSide.Left);
                        if (tableBorder > columnBorder)
                        {
                            columnBorder = tableBorder;
                        }
                        BorderSegment rowBorder = new BorderSegment(row.Style, BoxSide.Left);
                        if (columnBorder > rowBorder)
                        {
                            rowBorder = columnBorder;
                        }
                        if (rowBorder > cellBorder)
                        {
                            cellBorder = rowBorder;
                            ((HtmlBox)cell).Spacing.borderStyles[3] = rowBorder.LineStyle;
                            ((HtmlBox)cell).Spacing.borderColors[3] = rowBorder.BorderColor;
                            ((HtmlBox)cell).Spacing.borderWidths[3] = rowBorder.BorderWidth;
                            cell.ApplyBaseSpacing();
                        }
                        UpdateHalfBorderWidth(cellBorder.BorderWidth, BoxSide.Left);
                        // Half of the winning left width is reserved in the first column's
                        // BorderWidth, which never shrinks.
                        column.BorderWidth = Math.Max(column.BorderWidth, ((HtmlBox)cell).Spacing.borderWidths[3] / 2f);
                    }
                    else
                    {
                        if (columnBorder > cellBorder)
                        {
                            ((HtmlBox)cell).Spacing.borderStyles[3] = columnBorder.LineStyle;
                            ((HtmlBox)cell).Spacing.borderColors[3] = columnBorder.BorderColor;
                            ((HtmlBox)cell).Spacing.borderWidths[3] = columnBorder.BorderWidth;
                            cell.ApplyBaseSpacing();
                        }
                        // An inner left border is split in two: half goes to the previous column's
                        // Spacing and half to this column's BorderWidth. Example: a width of 3
                        // gives each at least 1.5.
                        InlineBox2 previousColumn = Columns[cell.ColumnIndex - 1] as InlineBox2;
                        if (previousColumn != null)
                        {
                            previousColumn.Spacing = Math.Max(previousColumn.Spacing, ((HtmlBox)cell).Spacing.borderWidths[3] / 2f);
                        }
                        column.BorderWidth = Math.Max(column.BorderWidth, ((HtmlBox)cell).Spacing.borderWidths[3] / 2f);
                    }
                    // The right edge belongs to the last column the cell spans.
                    if (cell.ColumnSpan > 1)
                    {
                        column = Columns[cell.ColumnIndex + cell.ColumnSpan - 1] as InlineBox2;
                    }
                    cellBorder = new BorderSegment(((HtmlBox)cell).Spacing, BoxSide.Right);
                    BorderSegment rightColumnBorder = new BorderSegment(column.Style, BoxSide.Right);
                    // The right edge is outer when the last spanned column is the table's last
                    // column.
                    if (cell.ColumnIndex + cell.ColumnSpan - 1 >= Columns.Count - 1)
                    {
                        BorderSegment tableBorder = new BorderSegment(style, BoxSide.Right);
                        if (tableBorder > rightColumnBorder)
                        {
                            rightColumnBorder = tableBorder;
                        }
                        BorderSegment rowBorder = new BorderSegment(row.Style, BoxSide.Right);
                        if (rightColumnBorder > rowBorder)
                        {
                            rowBorder = rightColumnBorder;
                        }
                        if (rowBorder > cellBorder)
                        {
                            cellBorder = rowBorder;
                            ((HtmlBox)cell).Spacing.borderStyles[1] = rowBorder.LineStyle;
                            ((HtmlBox)cell).Spacing.borderColors[1] = rowBorder.BorderColor;
                            ((HtmlBox)cell).Spacing.borderWidths[1] = rowBorder.BorderWidth;
                            cell.ApplyBaseSpacing();
                        }
                        UpdateHalfBorderWidth(cellBorder.BorderWidth, BoxSide.Right);
                        column.Spacing = Math.Max(column.Spacing, ((HtmlBox)cell).Spacing.borderWidths[1] / 2f);
                    }
                    else
                    {
                        if (rightColumnBorder > cellBorder)
                        {
                            ((HtmlBox)cell).Spacing.borderStyles[1] = rightColumnBorder.LineStyle;
                            ((HtmlBox)cell).Spacing.borderColors[1] = rightColumnBorder.BorderColor;
                            ((HtmlBox)cell).Spacing.borderWidths[1] = rightColumnBorder.BorderWidth;
                            cell.ApplyBaseSpacing();
                        }
                        // For an inner right edge, the next column's BorderWidth and this column's
                        // Spacing each keep at least half the width.
                        InlineBox2 nextColumn = Columns[cell.ColumnIndex + cell.ColumnSpan] as InlineBox2;
                        if (nextColumn != null)
                        {
                            nextColumn.BorderWidth = Math.Max(nextColumn.BorderWidth, ((HtmlBox)cell).Spacing.borderWidths[1] / 2f);
                        }
                        column.Spacing = Math.Max(column.Spacing, ((HtmlBox)cell).Spacing.borderWidths[1] / 2f);
                    }
                }
            }
            ResolveVerticalBorders();
        }

        /// <summary>
        /// Same contest for top and bottom edges, with rows in place of columns. Top halves go to
        /// the row's ContentTop and the previous row's RowSpacing; bottom halves go to the last
        /// spanned row's RowSpacing and the next row's ContentTop, the values GetRowSpanHeight
        /// adds. Column and table borders enter only on the outer edges.
        /// </summary>
        internal void ResolveVerticalBorders()
        {
            ArrayList rows = new ArrayList();
            foreach (LayoutBox2 child in Children)
            {
                if (child is BlockContainerBox)
                {
                    rows.Add(child);
                }
                else if (child is BlockBox)
                {
                    foreach (LayoutBox2 nestedRow in ((BlockBox)child).Children)
                    {
                        rows.Add(nestedRow);
                    }
                }
            }
            for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
            {
                BlockContainerBox row = rows[rowIndex] as BlockContainerBox;
                for (int cellIndex = 0; cellIndex < row.Children.Count; cellIndex++)
                {
                    TableCell2 cell = row.Children[cellIndex] as TableCell2;
                    if (((HtmlBox)cell).Spacing.IsEmpty)
                    {
                        continue;
                    }
                    InlineBox2 column = Columns[cell.ColumnIndex] as InlineBox2;
                    BorderSegment cellBorder = new BorderSegment(((HtmlBox)cell).Spacing, BoxSide.Top);
                    // Only row 0 meets the table's top edge.
                    if (rowIndex == 0)
                    {
                        BorderSegment tableBorder = new BorderSegment(style, BoxSide.Top);
                        BorderSegment columnBorder = new BorderSegment(column.Style, BoxSide.Top);
                        if (tableBorder > columnBorder)
                        {
                            columnBorder = tableBorder;
                        }
                        BorderSegment rowBorder = new BorderSegment(row.Style, BoxSide.Top);
                        if (columnBorder > rowBorder)
                        {
                            rowBorder = columnBorder;
                        }
                        if (rowBorder > cellBorder)
                        {
                            cellBorder = rowBorder;
                            ((HtmlBox)cell).Spacing.borderStyles[0] = rowBorder.LineStyle;
                            ((HtmlBox)cell).Spacing.borderColors[0] = rowBorder.BorderColor;
                            ((HtmlBox)cell).Spacing.borderWidths[0] = rowBorder.BorderWidth;
                            cell.ApplyBaseSpacing();
                        }
                        UpdateHalfBorderWidth(cellBorder.BorderWidth, BoxSide.Top);
                        row.ContentTop = Math.Max(row.ContentTop, ((HtmlBox)cell).Spacing.borderWidths[0] / 2f);
                    }
                    else
                    {
                        BlockContainerBox previousRow = rows[rowIndex - 1] as BlockContainerBox;
                        if (previousRow != null)
                        {
                            previousRow.RowSpacing = Math.Max(previousRow.RowSpacing, ((HtmlBox)cell).Spacing.borderWidths[0] / 2f);
                        }
                        row.ContentTop = Math.Max(row.ContentTop, ((HtmlBox)cell).Spacing.borderWidths[0] / 2f);
                    }
                    // For the bottom edge, row switches to the last row the cell spans, clamped to
                    // the final row, and is restored at the end of the pass so later cells in this
                    // row see the original.
                    BlockContainerBox currentRow = row;
                    if (cell.RowSpan > 1)
                    {
                        row = rows[Math.Min(rowIndex + cell.RowSpan - 1, rows.Count - 1)] as BlockContainerBox;
                    }
                    cellBorder = new BorderSegment(((HtmlBox)cell).Spacing, BoxSide.Bottom);
                    // The bottom edge is outer when the span reaches the last row.
                    if (rowIndex + cell.RowSpan - 1 >= rows.Count - 1)
                    {
                        BorderSegment tableBorder = new BorderSegment(style, BoxSide.Bottom);
                        BorderSegment columnBorder = new BorderSegment(column.Style, BoxSide.Bottom);
                        if (tableBorder > columnBorder)
                        {
                            columnBorder = tableBorder;
                        }
                        BorderSegment rowBorder = new BorderSegment(row.Style, BoxSide.Bottom);
                        if (columnBorder > rowBorder)
                        {
                            rowBorder = columnBorder;
                        }
                        if (rowBorder > cellBorder)
                        {
                            cellBorder = rowBorder;
                            ((HtmlBox)cell).Spacing.borderStyles[2] = rowBorder.LineStyle;
                            ((HtmlBox)cell).Spacing.borderColors[2] = rowBorder.BorderColor;
                            ((HtmlBox)cell).Spacing.borderWidths[2] = rowBorder.BorderWidth;
                            cell.ApplyBaseSpacing();
                        }
                        UpdateHalfBorderWidth(cellBorder.BorderWidth, BoxSide.Bottom);
                        row.RowSpacing = Math.Max(row.RowSpacing, ((HtmlBox)cell).Spacing.borderWidths[2] / 2f);
                    }
                    else
                    {
                        // In this branch rowIndex + RowSpan is below rows.Count, so this indexes
                        // the row just under the span.
                        BlockContainerBox nextRow = rows[rowIndex + cell.RowSpan] as BlockContainerBox;
                        if (nextRow != null)
                        {
                            nextRow.ContentTop = Math.Max(nextRow.ContentTop, ((HtmlBox)cell).Spacing.borderWidths[2] / 2f);
                        }
                        row.RowSpacing = Math.Max(row.RowSpacing, ((HtmlBox)cell).Spacing.borderWidths[2] / 2f);
                    }
                    row = currentRow;
                }
            }
        }

        /// <summary>
        /// Sum of the columns' minimum widths. It reads the columns field directly, so
        /// BuildChildren must have created the list first.
        /// </summary>
        public override float MinimumContentWidth
        {
            get
            {
                float width = 0f;
                foreach (InlineBox2 column in columns)
                {
                    width += column.MinimumContentWidth;
                }
                return width;
            }
        }

        /// <summary>
        /// Same sum, taken over the columns' maximum widths.
        /// </summary>
        public override float MaximumContentWidth
        {
            get { return columns.Sum(column => column.MaximumContentWidth); }
        }

        public int OrphanMinimum
        {
            get { return orphanMinimum; }
        }

        public int WidowMinimum
        {
            get { return widowMinimum; }
        }

        public bool ContentCanOverflow
        {
            get { return false; }
        }

        public PageBreak PageBreakBefore
        {
            get { return pageBreakBefore; }
        }

        public PageBreak PageBreakAfter
        {
            get { return pageBreakAfter; }
        }

        public PageBreak PageBreakInside
        {
            get { return pageBreakInside; }
        }

        /// <summary>
        /// Caption plus children, sorted by List.Sort using the element type's default comparison,
        /// then cached. The caption test runs before Children triggers BuildChildren, so a first
        /// read before the children are built leaves the caption out permanently.
        /// </summary>
        public override List<LayoutBox2> SortedChildren
        {
            get
            {
                if (sortedChildren == null)
                {
                    sortedChildren = new List<LayoutBox2>();
                    if (caption != null)
                    {
                        sortedChildren.Add(caption);
                    }
                    sortedChildren.AddRange(Children);
                    sortedChildren.Sort();
                }
                return sortedChildren;
            }
        }

        /// <summary>
        /// Absolute position: the parent's offset plus this box's Location, cached once computed. A
        /// result of exactly (0,0) looks uncomputed and is recomputed on every read; once a value
        /// is cached, later moves of Location are not reflected.
        /// </summary>
        public PointF CurrentOffset
        {
            get
            {
                if (currentOffset.Equals(PointF.Empty))
                {
                    currentOffset = new PointF(Parent.CurrentOffset.X + Location.X, Parent.CurrentOffset.Y + Location.Y);
                }
                return currentOffset;
            }
        }

        /// <summary>
        /// orphans and widows are read only when the value is a CssLengthValue, truncated to a
        /// whole number; otherwise the defaults stay. Unlisted or missing page-break values leave
        /// the fields unchanged: before and after keep the enum default, and inside accepts only
        /// auto and avoid, keeping Avoid otherwise.
        /// </summary>
        private void ReadPageBreakRules(ICssStyleDeclaration computedStyle)
        {
            ICssValue value = computedStyle.GetPropertyCssValue("orphans");
            if (value != null && value is CssLengthValue)
            {
                orphanMinimum = (int)((CssLengthValue)value).GetFloatValue(CssPrimitiveType.Number);
            }
            value = computedStyle.GetPropertyCssValue("widows");
            if (value != null && value is CssLengthValue)
            {
                widowMinimum = (int)((CssLengthValue)value).GetFloatValue(CssPrimitiveType.Number);
            }
            string pageBreak = computedStyle.GetPropertyValue("page-break-before");
            switch (pageBreak)
            {
                case "auto":
                    pageBreakBefore = PageBreak.Auto;
                    break;
                case "avoid":
                    pageBreakBefore = PageBreak.Avoid;
                    break;
                case "always":
                    pageBreakBefore = PageBreak.Always;
                    break;
                case "left":
                    pageBreakBefore = PageBreak.Left;
                    break;
                case "right":
                    pageBreakBefore = PageBreak.Right;
                    break;
            }
            pageBreak = computedStyle.GetPropertyValue("page-break-after");
            switch (pageBreak)
            {
                case "auto":
                    pageBreakAfter = PageBreak.Auto;
                    break;
                case "avoid":
                    pageBreakAfter = PageBreak.Avoid;
                    break;
                case "always":
                    pageBreakAfter = PageBreak.Always;
                    break;
                case "left":
                    pageBreakAfter = PageBreak.Left;
                    break;
                case "right":
                    pageBreakAfter = PageBreak.Right;
                    break;
            }
            pageBreak = computedStyle.GetPropertyValue("page-break-inside");
            switch (pageBreak)
            {
                case "auto":
                    pageBreakInside = PageBreak.Auto;
                    break;
                case "avoid":
                    pageBreakInside = PageBreak.Avoid;
                    break;
            }
        }

        /// <summary>
        /// Stores half of the larger of the table's border and the cell's border on that side, only
        /// when IsCollapsed is false. Each call replaces the value, so the last cell visited
        /// decides it. Example: table left 2 with cells 4 then 1 ends at max(2, 1) / 2 = 1.
        /// </summary>
        private void UpdateHalfBorderWidth(float borderWidth, BoxSide side)
        {
            if (!BorderSpacing.IsCollapsed)
            {
                halfBorderWidths[(int)side] = Math.Max(style.borderWidths[(int)side], borderWidth) / 2f;
            }
        }

        /// <summary>
        /// Minimal status holder used to draw a child in full with the current page number.
        /// </summary>
        private sealed class DrawContext : IBoxStatusHolder
        {
            public LayoutBox CurrentBoxStatus { get; set; }

            public int CurrentPageNumber { get; set; }
        }
    }
}
