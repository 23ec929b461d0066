/*
 * Lays out a list item as a block box with an optional marker box (ListItemBox2) beside or inside
 * its content. ResolveMarker creates the marker from list-style-type and list-style-position and
 * must run before layout uses it: numbered styles get this item's ordinal and the list count. An
 * inside marker becomes the first box of the first line in RequestLineBox; an outside marker is
 * placed by MeasureContent against the first line's baseline and drawn by Draw once the item's
 * borders are exhausted. Right-to-left direction is carried in IsVisible, which picks the margin
 * side for the marker and its position.
 */
using System;
using System.Drawing;
using System.Xml;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ListItemBox : BlockBox
    {
        /// <summary>
        /// Pixels to the unit of the layout: 1440 / 96 = 15, exact even in integer division.
        /// </summary>
        private const float TwipsPerPx = 1440 / 96;

        /// <summary>
        /// True for list-style-position inside, where the marker flows with the first line instead
        /// of being drawn apart.
        /// </summary>
        private bool m_separateLine;
        /// <summary>
        /// Set for a right-to-left item whose container has 40px left and 0 right padding; 600 (40
        /// px × 15) is moved between the margin sides.
        /// </summary>
        private bool m_extraLeft;
        private ListItemBox2 m_listItemLabel;

        public ListItemBox(ElementNode element, ILayoutBox container, RenderContext context)
            : base((XmlNode)element, container, BoxType.Block, context)
        {
            // A third of the font size, in pixels times 15; e.g. size 12 gives 60.
            var style = ComputedStyle();
            // Save a third of the font size as a default margin
            float margin = Context.Resources.GetFontForStyle(
                style,
                Content.Element,
                PseudoState,
                Context.MetricsProvider as IFontNameResolver,
                Context.DefaultFont).Size / 3 * TwipsPerPx;
            string dir = style.GetPropertyValue("direction");
            // IsVisible is false for rtl and true otherwise; it picks which margin side receives
            // the marker space.
            IsVisible = !"rtl".Equals(dir, StringComparison.InvariantCultureIgnoreCase);
            if (IsVisible)
            {
                _Margin.Sides[3] += margin;
            }
            else
            {
                _Margin.Sides[1] += margin;
                // In the rtl case the container must be a BlockBox, or the cast throws.
                var containerStyle = ((BlockBox)Container).ComputedStyle();
                if (containerStyle.GetPropertyValue("padding-left") == "40px" && containerStyle.GetPropertyValue("padding-right") == "0")
                {
                    m_extraLeft = true;
                    _Margin.Sides[3] -= 600;
                    _Margin.Sides[1] += 600;
                }
            }
            // The margin area is reset so that the adjusted margins take effect.
            _MarginArea.SetMargins(BlockBox.GetMarginOffset(_Margin), BlockBox.GetMarginSize(_Margin));
        }

        public override LineBox RequestLineBox(LayoutBox2 box)
        {
            // Read before the base call so it tells whether this request produces the item's first
            // line.
            var isFirstLine = (Lines.Count == 0);
            var line = base.RequestLineBox(box);

            if (isFirstLine && (m_listItemLabel != null))
            {
                if (m_separateLine)
                {
                    // An inside marker becomes the first box of the first line; AddBox's return
                    // value is ignored.
                    line.AddBox(m_listItemLabel);
                }
            }

            return line;
        }

        /// <summary>
        /// Measures the content and the marker together; for an outside marker it also places the
        /// marker and may push all lines down to line up the baselines.
        /// </summary>
        protected override SizeF MeasureContent(SizeF availableSize)
        {
            SizeF markerSize = SizeF.Empty;
            if (m_listItemLabel != null)
            {
                markerSize = m_listItemLabel.Measure(availableSize);
            }

            var size = base.MeasureContent(availableSize);
            if (m_listItemLabel != null)
            {
                size.Height = Math.Max(size.Height, markerSize.Height);
                if (!m_separateLine)
                {
                    PointF markerLocation = PointF.Empty;
                    if (m_listItemLabel.Baseline != 0)
                    {
                        if (Lines.Count > 0)
                        {
                            // e.g. first line baseline 200 and marker baseline 260 give -60. Every
                            // box, baseline and line then moves down by 60, and the marker sits at
                            // 0.
                            markerLocation.Y = Lines[0].Baseline - m_listItemLabel.Baseline;
                            //if the marker baseline is lower than the first line's, push the lines down to meet it
                            if (markerLocation.Y < 0) {
                                foreach (var line in Lines) {
                                    foreach (var box in line.Boxes) {
                                        box.Location = new PointF(box.Location.X, box.Location.Y - markerLocation.Y);
                                        // Baseline property of box doesn't change with the location so it has to be corrected here
                                        box.Baseline -= markerLocation.Y;
                                    }
                                    line.SetAreaLocation(new PointF(line.Location.X, line.Location.Y - markerLocation.Y));
                                    line.Baseline -= markerLocation.Y;
                                }
                                markerLocation.Y = 0;
                            }
                        }
                    }
                    else
                    {
                        // Without a marker baseline, the marker is shifted down by the gap between
                        // its box height and its text height.
                        markerLocation.Y = markerSize.Height - m_listItemLabel.GetTextSize().Height;
                    }
                    if (!IsVisible)
                    {
                        // Right-to-left markers sit at the right edge of the content, pulled back
                        // 600 when m_extraLeft moved that much margin.
                        markerLocation.X = size.Width;
                        if (m_extraLeft)
                        {
                            markerLocation.X -= 600;
                        }
                    }
                    m_listItemLabel.Location = markerLocation;
                    m_listItemLabel.ChildIndex = ChildIndex;
                    // The marker takes the item's direction flag as its visibility and the item's
                    // child index.
                    m_listItemLabel.IsVisible = IsVisible;
                }
            }
            return size;
        }

        internal ListItemBox2 Marker
        {
            get { return m_listItemLabel; }
        }

        internal void ResolveMarker()
        {
            // Position is read on every call, but the marker is created only once and then reused.
            var style = ComputedStyle();
            var listPosition = style.GetPropertyValue("list-style-position");

            m_separateLine = "inside".Equals(listPosition, StringComparison.InvariantCultureIgnoreCase);

            if (m_listItemLabel == null)
            {
                var listType = ListItemBox2.ParseListStyleType(style.GetPropertyValue("list-style-type"));

                switch (listType)
                {
                    // None leaves the marker null, so no marker is measured or drawn.
                    case ListStyleType.None:
                        break;
                    case ListStyleType.Decimal:
                    case ListStyleType.DecimalLeadingZero:
                    case ListStyleType.UpperLatin:
                    case ListStyleType.LowerLatin:
                    case ListStyleType.LowerGreek:
                    case ListStyleType.Armenian:
                    case ListStyleType.Georgian:
                    case ListStyleType.UpperRoman:
                    case ListStyleType.LowerRoman:
                        // Counted styles get a 1-based ordinal among sibling list items, plus the
                        // total count.
                        m_listItemLabel = new ListItemBox2(
                            this, 
                            listType, 
                            GetItemOrdinal(Container, this), 
                            CountListItems(Container),
                            Content.Element,
                            Context);
                        break;
                    default:
                        // Other styles are built with -1 for both ordinal and count.
                        m_listItemLabel = new ListItemBox2(this, listType, -1, -1, Content.Element, Context);
                        break;
                }
            }
        }

        public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
        {
            // Nothing is drawn when the layout status is Complete or the default value.
            if (content.CurrentBoxStatus.BoxLayoutStatus == BoxLayoutStatus.Complete || content.CurrentBoxStatus.BoxLayoutStatus == default(BoxLayoutStatus))
            {
                return;
            }
            var writer = context.Canvas as IAccessibleCanvas;
            writer?.StartElement(new AccessibleListItem());

            base.Draw(context, content);
            // The outside marker is drawn only after the content, when the item has children and
            // its borders are exhausted, so it is not repeated on continued parts.
            if ((content.CurrentBoxStatus.LineIndex != -1 || (content.CurrentBoxStatus.BoxLayoutStatus == BoxLayoutStatus.All)) 
                && (SortedChildren.Count > 0) 
                && BorderPainter.IsExhausted(this, content.CurrentBoxStatus))
            {
                if (!m_separateLine && m_listItemLabel != null)
                {
                    DrawList(context, content, writer);
                }
            }
            writer?.EndElement();
        }

        /// <summary>
        /// The marker's location is relative to the item, so the canvas is translated to the item's
        /// origin around the draw and restored afterwards.
        /// </summary>
        private void DrawList(GraphicsRenderContext context, IBoxStatusTracker content, IAccessibleCanvas writer)
        {
            RectangleF bounds = new RectangleF(Location, Size);
            context.Canvas.PushState();
            context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, bounds.Location.X, bounds.Location.Y, MatrixOrderEx.Prepend);

            writer?.StartElement(new AccessibleListItemLabel());

            m_listItemLabel.Draw(context, content);

            writer?.EndElement();

            context.Canvas.PopState();
        }

        /// <summary>
        /// 1-based position among ListItemBox siblings; e.g. the third item gives 3. An item not
        /// found gives the count + 1.
        /// </summary>
        internal static int GetItemOrdinal(ILayoutBox boxContainer, ListItemBox listItem)
        {
            int index = 1;
            foreach (LayoutBox2 child in boxContainer.Children)
            {
                if (child is ListItemBox)
                {
                    if ((object)child == listItem) break;
                    index++;
                }
            }

            return index;
        }

        /// <summary>
        /// A BlockBox container answers with its ListLineCount; any other container counts its
        /// ListItemBox children.
        /// </summary>
        internal static int CountListItems(ILayoutBox boxContainer)
        {
            var pb = boxContainer as BlockBox;
            if (pb != null)
            {
                return pb.ListLineCount;
            }

            int count = 0;
            foreach (LayoutBox2 child in boxContainer.Children)
            {
                if (child is ListItemBox)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Only a BlockBox container records a widest marker; any other container gives 0.
        /// </summary>
        internal static float GetMaxMarkerWidth(ILayoutBox boxContainer)
        {
            var pb = boxContainer as BlockBox;
            if (pb != null)
            {
                return pb.MaxListMarkerWidth;
            }

            return 0;
        }
    }

}
