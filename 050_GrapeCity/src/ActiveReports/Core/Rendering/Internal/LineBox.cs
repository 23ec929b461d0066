/*
 * Collects inline layout boxes into one horizontal line. Each added box goes to the right of the
 * boxes already placed, and a box that overflows the right edge is split so the rest can start the
 * next line. The caller creates the line from its first box, which only seeds the baseline, and
 * then calls AddBox repeatedly; a non-null return is what must go on the next line. GetLocation
 * and ComputeBoxOffset align each box against the shared baseline, growing the line or shifting
 * earlier boxes when a new box sticks out above or below. Sub and super alignments are recorded
 * during placement and applied later by MeasureContent through DoShiftY, which can resize the line
 * and move its boxes again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class LineBox : LayoutBox2
    {
        /// <summary>
        /// Boxes in left-to-right order; AddBox sums their widths to find where the next box
        /// starts.
        /// </summary>
        private readonly List<LayoutBox2> m_boxes = new List<LayoutBox2>();
        /// <summary>
        /// Offset of the shared baseline from the line top. Each box is placed so that its own
        /// baseline meets this one, and it moves whenever the line grows downward.
        /// </summary>
        private float m_baseline = 0;
        /// <summary>
        /// Current bounds of the line, reported by Size and Location. They grow in height as boxes
        /// are added and are rebuilt by DoShiftY.
        /// </summary>
        private RectangleF m_layoutBounds;
        /// <summary>
        /// Running total of the upward shifts done by MoveLine, subtracted from later y positions
        /// so new boxes agree with the boxes already moved.
        /// </summary>
        private float m_offsetY;
        /// <summary>
        /// The area given to the constructor, never changed afterwards; it is the fixed reference
        /// for the line top and for the sub/super resizing in DoShiftY.
        /// </summary>
        private RectangleF m_originBounds;
        /// <summary>
        /// Largest absolute sub and super offsets seen on this line; DoShiftY adds them to the line
        /// height.
        /// </summary>
        private float m_subShift;
        private float m_supShift;
        /// <summary>
        /// Set when any box uses keyword vertical-align super or sub; if neither is set, DoShiftY
        /// does nothing.
        /// </summary>
        private bool m_hasSup;
        private bool m_hasSub;
        /// <summary>
        /// Stored and exposed through ExtraSpacing; no code in this class reads it.
        /// </summary>
        private float m_lineHeightAdjustment;

        /// <summary>
        /// The first box is not added here; it only supplies the starting baseline, so the caller
        /// must still pass it to AddBox.
        /// </summary>
        public LineBox(RectangleF area, ILayoutBox container, LayoutBox2 firstBox, RenderContext context) :
            base(null, container, BoxType.Inline, context)
        {
            m_layoutBounds = area;
            m_originBounds = area;
            // A box without a positive baseline of its own falls back to the baseline of the font
            // resolved for its style.
            if (firstBox.Baseline > 0)
            {
                m_baseline = firstBox.Baseline;
            }
            else
            {
                var style = firstBox.ComputedStyle();
                var fontInfo = context.Resources.GetFontForStyle(
                    style, 
                    firstBox.Content?.Element,
                    firstBox.PseudoState, 
                    context.MetricsProvider as IFontNameResolver,
                    context.DefaultFont 
                );
                m_baseline = context.MetricsProvider.GetFontMetrics(fontInfo).BaseLine;
            }
            Baseline = m_baseline;
        }

        /// <summary>
        /// Adds the box to the line and returns the rest of the box that didn't fit the line
        /// </summary>
        public LayoutBox2 AddBox(LayoutBox2 boxToAdd)
        {
            // On an empty line, a box that AllowsBreak(true) accepts is dropped: null is returned
            // and nothing is added, so such a box never starts a line.
            var firstBox = m_boxes.Count == 0;
            if (firstBox && boxToAdd.AllowsBreak(firstBox)) return null;

            // The line's pseudo-state is merged into the box so that font and style resolution see
            // it. The box's own state is kept so it can be restored on the remainder or on a box
            // handed back for the next line.
            var boxToAddOriginalSelectors = boxToAdd.PseudoState;
            boxToAdd.PseudoState |= PseudoState;

            var style = boxToAdd.ComputedStyle();
            FontInfo fontInfo = Context.Resources.GetFontForStyle(
                style,
                boxToAdd.Content?.Element,
                boxToAdd.PseudoState, 
                Context.MetricsProvider as IFontNameResolver,
                Context.DefaultFont);
            var oldSize = boxToAdd.Size;
            // Next x is the left edge plus the widths of the boxes already placed; e.g. left 0 and
            // widths 100 and 250 give x = 350.
            float x = m_layoutBounds.Left + m_boxes.Sum(i => i.Size.Width);

            // TrySplit gets the width still free on the line; false means the line is full.
            // partial is the piece that fits and reaminder is the rest.
            var lineFull = !boxToAdd.TrySplit(m_layoutBounds.Right - x, fontInfo, firstBox,
                               out var partial, out var reaminder);
            // When the box was split, only the fitting piece continues from here, remeasured
            // against its container's child size.
            if (partial != null)
            {
                boxToAdd = partial;
                boxToAdd.Measure(boxToAdd.Container.ChildSize);
            }

            // Font size times 20; e.g. size 10 gives 200, the unit used for all vertical
            // arithmetic below.
            float fontSizeTw = fontInfo.Size * 20;
            if (lineFull)
            {
                // On a full line any remainder is discarded here; the whole box may still be
                // handed back by the overflow check below.
                reaminder = null;
            }
            else if (reaminder != null)
            {
                // The remainder gets back the box's own pseudo-state, so it does not carry this
                // line's state onto the next line.
                reaminder.PseudoState = boxToAddOriginalSelectors;
                boxToAdd.Measure(Container.MaxSize);
                // If the fitted piece changed height and does not allow a break, the line height
                // becomes the larger of that height and the CSS line height. The baseline is then
                // centred: e.g. height 400, font 200 and font baseline 160 give 160 + (400 - 200)
                // / 2 = 260.
                if (!boxToAdd.AllowsBreak(firstBox) && boxToAdd.Size.Height != oldSize.Height)
                {
                    var lh = DetermineLineHeight(style, boxToAdd.Content.Element, PseudoState);
                    m_layoutBounds.Height = Math.Max(boxToAdd.Size.Height, lh);
                    m_baseline = Context.MetricsProvider.GetFontMetrics(fontInfo).BaseLine;
                    m_baseline += (m_layoutBounds.Height - fontSizeTw) / 2;
                    Baseline = m_baseline;
                }
            }

            // The box is handed back only when it overflows, the line already has boxes and the
            // line is full; a first box is always kept, even when it is too wide.
            if (x + boxToAdd.Size.Width > m_layoutBounds.Right && !firstBox && lineFull)
            {
                boxToAdd.PseudoState = boxToAddOriginalSelectors;
                //box does not fit in the line, needs to be moved to the next one
                return boxToAdd;
            }

            //adding box to the line
            boxToAdd.Location = GetLocation(boxToAdd, style, fontInfo, x, fontSizeTw);
            // reaminder is null when the whole box fitted; otherwise the caller places it on the
            // next line.
            m_boxes.Add(boxToAdd);
            return reaminder;
        }

        /// <summary>
        /// Computes where a box goes: x is the running position, y comes from baseline alignment,
        /// and relative positioning may then offset both.
        /// </summary>
        private PointF GetLocation(LayoutBox2 box, ICssStyleDeclaration style, FontInfo fontInfo, float x, float fontSizeTw)
        {
            var baseline = box.Baseline;
            // A zero box baseline is replaced by the font's baseline.
            if (baseline == 0) baseline = Context.MetricsProvider.GetFontMetrics(fontInfo).BaseLine;

            ICssValueBase property = style.GetPropertyCssValue("vertical-align");

            // Keyword sub marks the box IsBreakBefore and super marks it IsBreakAfter; DoShiftY
            // later reads these flags to tell sub boxes from super boxes.
            if (property != null && !(property is CssLength2))
            {
                var valueString = property.CssText;
                if (valueString == "sub")
                    box.IsBreakBefore = true;
                else if (valueString == "super")
                    box.IsBreakAfter = true;
            }

            if (property?.CssText == "middle") // vertical-align middle without length that results baseline to middle
            {
                // For middle, the box baseline is taken as the midpoint of box height and font
                // size; e.g. height 300 and font 200 give 250.
                baseline = ((box.Size.Height + fontSizeTw) / 2);
            }

            float y;
            // Only inline boxes are aligned to the baseline; any other box goes to the fixed line
            // top.
            if (box.DisplayType == BoxType.Inline)
            {
                y = ComputeBoxOffset(box, baseline, fontSizeTw, property);
            }
            else
            {
                y = m_originBounds.Top;
            }

            var position = style.GetPropertyValue("position");
            // Relative offsets are applied after alignment, and only when given as lengths: top
            // and left add, bottom and right subtract.
            if (position.Equals("relative", StringComparison.InvariantCultureIgnoreCase))
            {
                if (style.GetPropertyCssValue("top") is CssLength2 top)
                    y += (float)top.GetDefaultUnitValue();
                if (style.GetPropertyCssValue("bottom") is CssLength2 bottom)
                    y -= (float)bottom.GetDefaultUnitValue();
                if (style.GetPropertyCssValue("left") is CssLength2 left)
                    x += (float)left.GetDefaultUnitValue();
                if (style.GetPropertyCssValue("right") is CssLength2 right)
                    x -= (float)right.GetDefaultUnitValue();
            }

            return new PointF(x, y);
        }

        /// <summary>
        /// Returns the y at which the box baseline meets the line baseline, adjusting the line as
        /// it goes: it may grow it, move it down or shift its boxes.
        /// </summary>
        internal float ComputeBoxOffset(LayoutBox2 box, float baseline, float fontSizeTw, ICssValueBase alignment)
        {
            var boxSize = box.Size;
            var boxHeight = boxSize.Height;
            var boxMaxHeight = Math.Max(m_layoutBounds.Height, boxHeight);
            float shiftY = 0;
            bool valign_middle = false;
            if (alignment != null)
            {
                if (alignment is CssLength2 length)
                {
                    // A length value is used directly as the vertical shift.
                    shiftY = (float)length.GetDefaultUnitValue();
                }
                else
                {
                    var valueString = alignment.CssText;
                    shiftY = ComputeVerticalAlignOffset(valueString, boxHeight, baseline, fontSizeTw, boxMaxHeight);
                    if (valueString == "sub")
                    {
                        HasSub = true;
                        // Keeps the largest magnitude, so one deep subscript sets SubShift for the
                        // whole line.
                        SubShift = SubShift < Math.Abs(shiftY) ? Math.Abs(shiftY) : SubShift;
                    }
                    else if (valueString == "super")
                    {
                        HasSup = true;
                        SupShift = SupShift < Math.Abs(shiftY) ? Math.Abs(shiftY) : SupShift;
                    }
                    else if (valueString == "middle")
                    {
                        valign_middle = true;
                    }
                }
            }

            // e.g. origin top 0, line baseline 160, box baseline 120, no shift and no offset give
            // y = 40.
            var y = m_originBounds.Top + m_baseline - baseline + shiftY - m_offsetY;
            // An image above the line top is clamped to the top. Any other box with negative y
            // moves the whole line down instead.
            if (y < m_originBounds.Top && box is ImageBox)
            {
                y = m_originBounds.Top;
            }
            else if (y < 0)
            {
                MoveLine(ref y);
            }

            // A middle box with a nonzero shift moves the line baseline, and the boxes that
            // ApplyVerticalAlign accepts, down by that shift.
            if (shiftY != 0 && valign_middle)
            {
                m_baseline += shiftY;
                foreach (var box1 in m_boxes.Where(ApplyVerticalAlign))
                {
                    box1.Location = new PointF(box1.Location.X, box1.Location.Y + shiftY);
                }
            }
            else if (y + boxHeight > m_layoutBounds.Bottom && shiftY == 0)
            {
                float resizeHeight = y + boxHeight - m_layoutBounds.Bottom;
                m_layoutBounds.Height += resizeHeight;
                m_baseline += resizeHeight; // the baseline moves down by the same amount
                foreach (var boxBase in m_boxes)
                {
                    boxBase.Location = new PointF(boxBase.Location.X, boxBase.Location.Y + resizeHeight);
                }
                y += resizeHeight;
            }

            // Middle boxes in a taller line get extra centring of half of (tallest height - font
            // size).
            if (m_layoutBounds.Height > boxHeight && valign_middle)
            {
                y += (boxMaxHeight - fontSizeTw) / 2f;
            }
            // The line is never shorter than any box placed in it.
            m_layoutBounds.Height = Math.Max(m_layoutBounds.Height, boxHeight);

            return y;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||: true for missing, empty or baseline alignment, and for
        /// middle only when the box baseline lies above guideLine.
        /// </summary>
        private static bool TopBottom(LayoutBox2 box, float guideLine)
        {
            var property = box.ComputedStyle().GetPropertyCssValue("vertical-align");
            return string.IsNullOrEmpty(property?.CssText) || property.CssText.Equals("baseline", StringComparison.InvariantCultureIgnoreCase) ||
                   property.CssText.Equals("middle", StringComparison.InvariantCultureIgnoreCase) &&
                   box.Baseline < guideLine;
        }

        /// <summary>
        /// Vertical shift for a keyword. Sub and super move by half the font size, e.g. 200 gives
        /// +100 or -100. Top and middle cancel the baseline terms in ComputeBoxOffset, so the box
        /// top lands on the line top. Bottom places the box bottom at boxMaxHeight from the top.
        /// </summary>
        internal float ComputeVerticalAlignOffset(string alignment, float boxHeight, float baseline, float fontSizeTw, float boxMaxHeight)
        {
            switch (alignment)
            {
                case "sub":
                    return fontSizeTw / 2;
                case "super":
                    return -fontSizeTw / 2;
                case "top":
                    return baseline - m_baseline;
                case "middle":
                    return baseline - m_baseline;  
                case "bottom":
                    return boxMaxHeight - m_baseline - (boxHeight - baseline);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// y is negative here. Subtracting it moves every placed box down by |y|, and adding it to
        /// m_offsetY moves later boxes the same way; e.g. y = -30 moves all boxes down 30.
        /// </summary>
        private void MoveLine(ref float y)
        {
            m_offsetY += y;
            foreach (var boxBase in m_boxes)
            {
                boxBase.Location = new PointF(boxBase.Location.X, boxBase.Location.Y - y);
            }

            // The caller's box now sits at the line top.
            y = 0;
        }

        private bool HasSup
        {
            get => m_hasSup;
            set => m_hasSup = value;
        }
        private bool HasSub
        {
            get => m_hasSub;
            set => m_hasSub = value;
        }
        /// <summary>
        ///Gets the shift of sub content 
        /// </summary>
        public float SubShift
        {
            get => m_subShift;
            private set => m_subShift = value;
        }

        /// <summary>
        /// Gets the shift of super content
        /// </summary>
        public float SupShift
        {
            get => m_supShift;
            private set => m_supShift = value;
        }

        /// <summary>
        /// Gets the boxes contained in the line
        /// </summary>
        public IList<LayoutBox2> Boxes { get { return m_boxes; } }

        /// <summary>
        /// Renders contained boxes
        /// </summary>
        public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
        {
            foreach (LayoutBox2 box in Boxes)
            {
                box.Draw(context, content);
            }
        }

        /// <summary>
        /// Fills interactivity map
        /// </summary>
        public override void FillInteractivityMap(GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.IHasActionsMap hasActionsMap, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, PointF offset)
        {
            base.FillInteractivityMap(hasActionsMap, area, offset);
            foreach (LayoutBox2 box in Boxes)
            {
                box.FillInteractivityMap(hasActionsMap, area, offset);
            }
        }

        /// <summary>
        /// Gets the size of the line box
        /// </summary>
        public override SizeF Size
        {
            // The line's layout bounds, not the measured content size from MeasureContent.
            get
            {
                return m_layoutBounds.Size;
            }
        }
        internal void SetAreaLocation(PointF location)
        {
            // Moves only the bounds; the boxes keep their locations, so the caller must move them
            // itself.
            m_layoutBounds.Location = location;
        }

        internal void Remeasure()
        {
            // Runs MeasureContent mainly for its DoShiftY side effect on bounds and box positions.
            MeasureContent(Size);
        }

        /// <summary>
        /// Sub/super resizing runs first. The content size is the sum of child widths and the
        /// largest child height.
        /// </summary>
        protected override SizeF MeasureContent(SizeF availableSize)
        {
            DoShiftY();
            float width = 0f;
            float height = 0f;
            foreach (var child in Boxes)
            {
                width += child.Size.Width;
                height = Math.Max(height, child.Size.Height);
            }
            return new SizeF(width, height);
        }

        internal void SetAreaWidth(float width)
        {
            m_layoutBounds.Width = width;
        }
      
        /// <summary>
        /// Gets the location of the line
        /// </summary>
        public override PointF Location
        {
            // The getter reads the layout bounds while the setter only updates the base, so the
            // reported location changes through SetAreaLocation.
            get { return m_layoutBounds.Location; }
            set
            {
                base.Location = value;
            }
        }

        internal float ExtraSpacing
        {
            get => m_lineHeightAdjustment;
            set => m_lineHeightAdjustment = value;
        }

        public override bool ForceToSplit(float maxHeight)
        {
            // Delegates to the first box; an empty line returns false.
            return Boxes.FirstOrDefault()?.ForceToSplit(maxHeight) ?? false;
        }

        /// <summary>
        /// Determines the height of a line based on the fontsize, font and line height properties.
        /// </summary>
        public static float DetermineLineHeight(ICssStyleDeclaration style, XmlNode node, PseudoSelectors selectors)
        {
            // Pixels times 15 give the Tw value: 16 px gives 240. Normal or a non-primitive value
            // gives 1.1 times that (264); 150% gives 360; number 2 gives 480; any other unit is
            // read as ems.
            float fontSizeTw = ElementFontSize(style,node,selectors) * 1440 / 96; // pixels to twips
            var lineHeightValue = style.GetPropertyCssValue("line-height");
            if (lineHeightValue?.CssText == "normal" || !(lineHeightValue is CssPrimitiveValue lineLength))
                return fontSizeTw * 1.1f;
            if (lineLength.PrimitiveType == CssPrimitiveType.Percentage)
            {
                return (float)(lineLength.GetFloatValue(CssPrimitiveType.Percentage) / 100.0) * fontSizeTw;
            }
            if (lineLength.PrimitiveType == CssPrimitiveType.Number)
            {
                return (float)lineLength.GetFloatValue(CssPrimitiveType.Number) * fontSizeTw;
            }
            return (float)lineLength.GetFloatValue(CssPrimitiveType.Ems) * fontSizeTw;
        }

        /// <summary>
        /// Font size in pixels, 14 if none is set. A percentage is resolved against the parent's
        /// size, recursively up the styled ancestors: e.g. 50% of a parent's 16 gives 8.
        /// </summary>
        public static float ElementFontSize(ICssStyleDeclaration style, XmlNode node, PseudoSelectors selectors)
        {
            float fontSizeTw = 14; // default font size
            if (!(style.GetPropertyCssValue("font-size") is CssPrimitiveValue fontSize)) return fontSizeTw;
            if (fontSize.PrimitiveType == CssPrimitiveType.Percentage && node!=null)
            {
                var styledParentElement = StyleResolver.DetermineStyledElement(node);
                if (styledParentElement == null) return fontSizeTw;

                var parentNode = styledParentElement.ParentNode;
                var parentStyle = StyleResolver.ResolveStyle(parentNode, selectors, false);
                float parentFontSize = parentStyle == null ? fontSizeTw : ElementFontSize(parentStyle, parentNode, selectors);

                // When the styled element does not set font-size itself, it inherits the parent's
                // size unchanged.
                if (!styledParentElement.GetComputedStyle(selectors).ContainsProperty("font-size"))
                {
                    return parentFontSize;
                }

                return parentFontSize * (float) (fontSize.GetFloatValue(CssPrimitiveType.Percentage) / 100.0);
            }
            return (float)fontSize.GetFloatValue(CssPrimitiveType.Px);
        }

        /// <summary>
        /// Applies the recorded sub/super shifts: the line grows to hold them and its boxes are
        /// repositioned. The origin bounds are the base, so repeated calls do not add up.
        /// </summary>
        private void DoShiftY()
        {
            if (!m_hasSup && !m_hasSub) { return; }
            float boxHeight = m_originBounds.Height;
            float y = m_originBounds.Location.Y;
            foreach (var box in Boxes)
            {
                // Sub boxes placed below the line top: sub alone widens the height by the distance
                // between the box bottom and the origin bottom; sub and super together give origin
                // height + both shifts.
                if (box.IsBreakBefore)
                {
                    if (box.Location.Y != m_layoutBounds.Location.Y)
                    {
                        y = Math.Min(y, m_originBounds.Location.Y);
                        if (m_hasSub && !m_hasSup)
                        {
                            boxHeight = Math.Max(boxHeight, Math.Abs(m_originBounds.Location.Y + m_originBounds.Height - box.Location.Y - box.Size.Height) + m_originBounds.Height);
                        } else if (m_hasSup && m_hasSub)
                        {
                            boxHeight = m_originBounds.Height + m_supShift + m_subShift;
                        }
                    }
                } else if (box.IsBreakAfter && !box.IsFloated)
                {
                    if (m_layoutBounds.Location.Y != box.Location.Y)
                    {
                        y = m_originBounds.Location.Y;
                        if (m_hasSup && !m_hasSub)
                        {
                            boxHeight = Math.Max(boxHeight, m_originBounds.Height + m_supShift);
                        } else if (m_hasSup && m_hasSub)
                        {
                            boxHeight = Math.Max(boxHeight, m_layoutBounds.Height + m_supShift);
                        }
                        
                    }
                }
                else if (!box.IsBreakAfter && !box.IsBreakBefore)
                {
                    // Plain boxes at the line top also need room for the super shift above them;
                    // e.g. origin height 300 and SupShift 100 give 400.
                    if (m_hasSup && m_layoutBounds.Location.Y == box.Location.Y)
                    {
                        boxHeight = Math.Max(boxHeight, m_originBounds.Height + m_supShift);
                    }
                }
            }
            if (y != m_layoutBounds.Top || m_layoutBounds.Height < boxHeight)
            {
                // Bounds are rebuilt from the origin x and width with the new top and height.
                m_layoutBounds = new RectangleF(new PointF(m_originBounds.Location.X, y), new SizeF(m_originBounds.Width, boxHeight));
            }
            //Shift all elements if there are super
            if (!m_hasSup) { return; }
            // With a superscript present: plain boxes drop by SupShift, sub boxes sit on the
            // bottom edge and super boxes go to the origin top.
            foreach (var box in Boxes)
            {
                if (!box.IsBreakAfter && !box.IsBreakBefore) {
                    box.Location = new PointF(box.Location.X, m_layoutBounds.Top + m_supShift);
                }

                if (box.IsBreakBefore) {
                    box.Location = new PointF(box.Location.X, m_layoutBounds.Bottom - box.Size.Height);
                }

                if (box.IsBreakAfter) {
                    box.Location = new PointF(box.Location.X, m_originBounds.Location.Y);
                }
            }
        }

        private bool ApplyVerticalAlign(LayoutBox2 box)
        {
            // Uses the current line baseline as the guide for middle-aligned boxes.
            return TopBottom(box, m_baseline);
        }
    }

}
