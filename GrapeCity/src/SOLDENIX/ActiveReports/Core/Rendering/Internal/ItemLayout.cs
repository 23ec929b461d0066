/*
 * Arranges a host's child layout elements in one row or column and places floating children over
 * them. CreateLayout attaches a new layout to its host, and AddComponent registers children along
 * with LegendLayoutOptions kept under each child's index in the item collection. Prepare must run
 * before RecalcLayout: it prepares every visible child and combines their minimum sizes into
 * MinSize and MinDockSize. RecalcLayout splits the given rectangle among the visible non-floating
 * children by elasticity and minimum size. It then positions the floating children inside the plot
 * bounds of a ChartArea2 child, or inside the whole rectangle when there is none.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Collections;
    using System.Drawing;
    using ChartAlignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment;

    /// <summary>
    /// class to arrange components
    /// </summary>
    internal sealed class ItemLayout
    {
        /// <summary>
        /// Starting value for the minimum taken across the cross axis in the elasticity properties,
        /// so with no docked items the cross-axis elasticity comes out as 1000.
        /// </summary>
        private const float MAX_ELASTICITY = 1000;

        /// <summary>
        /// A floating item is shrunk to the area only when its min size plus margin exceeds the
        /// area by more than this. With area 100, min 103 and margin 4, the sum 107 is greater than
        /// 105, so the width becomes 96; with min 100 the sum is 104 and the width stays 100.
        /// </summary>
        private const int SHRINK_PIXEL_THRESHOLD = 5;

        /// <summary>
        /// Lower bound for a floating item's width and height after shrinking and flooring.
        /// </summary>
        private const int MIN_OBJ_SIZE = 2;

        /// <summary>
        /// Includes floating items plus twice their margins; only Prepare sets it.
        /// </summary>
        private SizeF minSize;

        /// <summary>
        /// Docked items only: their sizes are summed along the layout axis and the largest is taken
        /// across it.
        /// </summary>
        private SizeF minDockSize = Size.Empty;

        private AxisBaseCollection items;

        private Orientation orientation;

        /// <summary>
        /// Each item's LegendLayoutOptions, keyed by the item's index in items and looked up
        /// through items.IndexOf.
        /// </summary>
        private Hashtable layouts;

        private LayoutElement2 host;

        /// <summary>
        /// Lazily built caches; ResetCaches sets them to null so the next access rebuilds them.
        /// </summary>
        private LayoutElement2[] visibleItems;

        private LayoutElement2[] dockedItems;

        internal enum Orientation
        {
            Vertical,

            Horizontal
        }

        /// <summary>
        /// item alignment in compound items
        /// </summary>
        internal enum Alignment
        {
            Near,

            Center,

            Far
        }

        private ItemLayout(LayoutElement2 host, Orientation orientation)
        {
            this.items = new AxisBaseCollection();
            this.orientation = orientation;
            this.layouts = new Hashtable();
            this.host = host;
        }

        /// <summary>
        /// Sets host.Layout, so the host and the layout refer to each other.
        /// </summary>
        public static ItemLayout CreateLayout(LayoutElement2 host, Orientation orientation)
        {
            var layout = new ItemLayout(host, orientation);
            host.Layout = layout;
            return layout;
        }

        public Orientation LayoutOrientation
        {
            get
            {
                return this.orientation;
            }
        }

        public LayoutElement2 Host
        {
            get
            {
                return this.host;
            }
        }

        public SizeF MinSize
        {
            get
            {
                return this.minSize;
            }
        }

        public SizeF MinDockSize
        {
            get
            {
                return this.minDockSize;
            }
        }

        /// <summary>
        /// An element already present keeps its index and only has its options replaced; a new
        /// element also gets Parent set to Host. Returning this allows chained calls.
        /// </summary>
        public ItemLayout AddComponent(LayoutElement2 element, LegendLayoutOptions layout)
        {
            var i = this.items.IndexOf(element);
            if (i < 0)
            {
                i = this.items.Add(element);
                element.Parent = this.Host;
            }

            this.layouts[i] = layout;

            // Both cached arrays depend on the item list and on each item's options.
            this.ResetCaches();
            return this;
        }

        public ItemLayout AddComponent(LayoutElement2 element, Alignment alignment)
        {
            this.AddComponent(element, new LegendLayoutOptions(alignment));
            return this;
        }

        public ItemLayout AddComponent(LayoutElement2 element)
        {
            // The default options make the item docked with Near alignment and no width-ratio cap.
            this.AddComponent(element, default(LegendLayoutOptions));
            return this;
        }

        private void ResetCaches()
        {
            this.visibleItems = null;
            this.dockedItems = null;
        }

        /// <summary>
        /// returns list of children components
        /// </summary>
        public LayoutElement2[] VisibleItems
        {
            get
            {
                // Visible is sampled when the cache is built, so a later change shows only after
                // AddComponent or Prepare clears the cache.
                if (this.visibleItems == null)
                {
                    var visible_items = new ArrayList();
                    foreach (LayoutElement2 c in this.items)
                    {
                        if (c.Visible)
                        {
                            visible_items.Add(c);
                        }
                    }

                    this.visibleItems = (LayoutElement2[])visible_items.ToArray(typeof(LayoutElement2));
                }

                return this.visibleItems;
            }
        }

        private LayoutElement2[] DockedItems
        {
            get
            {
                // Keeps the visible items that are not floating, in the order they were added.
                if (this.dockedItems == null)
                {
                    var visible_items = new ArrayList();
                    for (var i = 0; i < this.items.Count; i++)
                    {
                        var c = this.items[i] as LayoutElement2;
                        var cc = (LegendLayoutOptions)this.layouts[i];
                        if (c.Visible && !cc.IsFloating)
                        {
                            visible_items.Add(c);
                        }
                    }

                    this.dockedItems = (LayoutElement2[])visible_items.ToArray(typeof(LayoutElement2));
                }

                return this.dockedItems;
            }
        }

        /// <summary>
        /// Builds positions in a frame where X runs along the layout axis and Y runs across it,
        /// then transposes them for vertical layouts. Children should already be prepared so that
        /// their MinSize is current.
        /// </summary>
        public void RecalcLayout(IRenderContext2 g, RectangleF rect)
        {
            var visibleItems = this.DockedItems;
            var len = visibleItems.Length;
            var sizes = new float[len];
            var minsizes = new float[len];
            var weights = new float[len];
            var perpweights = new float[len];
            var maxratios = new float[len];

            for (var i = 0; i < len; i++)
            {
                var c = visibleItems[i];
                var l = (LegendLayoutOptions)this.layouts[this.items.IndexOf(c)];
                if (this.orientation == Orientation.Vertical)
                {
                    // sizes holds the main-axis minimum; minsizes holds the cross-axis minimum,
                    // capped to the rectangle's extent.
                    sizes[i] = c.MinSize.Height;
                    minsizes[i] = Math.Min(c.MinSize.Width, rect.Width);
                    weights[i] = c.VerticalElasticity;
                    perpweights[i] = c.HorizontalElasticity;
                }
                else
                {
                    sizes[i] = c.MinSize.Width;
                    minsizes[i] = Math.Min(c.MinSize.Height, rect.Height);
                    weights[i] = c.HorizontalElasticity;
                    perpweights[i] = c.VerticalElasticity;
                }

                // The width-ratio cap applies only to fixed items, meaning those with main-axis
                // elasticity 0.
                maxratios[i] = weights[i] == 0 ? l.MaxWidthRatio : 0;
            }

            float emptyAvail, avail, whole, wholeWeight;
            // For vertical layouts whole ends up as rect.Width, the cross extent, and wholeWeight
            // is the sum of the children's vertical elasticity, matching weights.
            if (this.orientation == Orientation.Vertical)
            {
                avail = rect.Height;
                emptyAvail = whole = rect.Height;
                whole = rect.Width;
                wholeWeight = this.VerticalElasticity;
            }
            else
            {
                emptyAvail = avail = rect.Width;
                whole = rect.Height;
                wholeWeight = this.HorizontalElasticity;
            }

            // Fixed items keep their min size, capped at avail times MaxWidthRatio (500 * 0.3
            // gives 150); elastic items start at 0. emptyAvail ends as the space left after the
            // fixed items.
            for (var i = 0; i < len; i++)
            {
                if (weights[i] == 0)
                {
                    if (maxratios[i] > 0)
                    {
                        sizes[i] = Math.Min(sizes[i], avail * maxratios[i]);
                    }
                }
                else
                {
                    sizes[i] = 0;
                }

                emptyAvail -= sizes[i];
            }

            if (emptyAvail < 0)
            {
                // Overflow scales every size by avail divided by the total demand. With avail 300
                // and fixed items of 200 and 250, emptyAvail is -150 and k is 300/450, giving
                // 133.3 and 166.7; elastic items stay 0.
                var k = avail / ((avail - emptyAvail));
                for (var i = 0; i < len; i++)
                {
                    sizes[i] *= k;
                }
            }
            else if (emptyAvail > 0)
            {
                // Leftover space is shared among elastic items in proportion to weight and
                // floored. With 200 left and weights 1 and 2, the items get 66 and 133, so a unit
                // per item may stay unused.
                for (var i = 0; i < len; i++)
                {
                    if (weights[i] > 0)
                    {
                        sizes[i] = (float)Math.Floor((emptyAvail * weights[i]) / wholeWeight);
                    }
                }
            }

            var pos = RectangleF.Empty;
            var dockPos = RectangleF.Empty;
            for (var i = 0; i < len; i++)
            {
                pos.Width = sizes[i];
                // Items elastic across the axis fill the whole cross extent. Others take their
                // capped min size, placed by Alignment: with whole 200 and size 80, Center gives Y
                // 60 and Far gives 120.
                if (perpweights[i] > 0)
                {
                    pos.Y = 0;
                    pos.Height = whole;
                }
                else
                {
                    pos.Y = 0;
                    pos.Height = minsizes[i];
                    var layout = (LegendLayoutOptions)this.layouts[this.items.IndexOf(visibleItems[i])];
                    if (layout.Alignment != Alignment.Near)
                    {
                        switch (layout.Alignment)
                        {
                            case Alignment.Center:
                                pos.Y = (whole - pos.Height) / 2;
                                break;
                            case Alignment.Far:
                                pos.Y = whole - pos.Height;
                                break;
                        }
                    }
                }

                var rc = pos;
                if (this.orientation == Orientation.Vertical)
                {
                    // Swaps back to real X/Y for a vertical layout.
                    rc = new RectangleF(rc.Y, rc.X, rc.Height, rc.Width);
                }

                rc.Offset(rect.Location);

                visibleItems[i].SetBoundRect(g, rc);

                // remember the docking area
                if (visibleItems[i] is ChartArea2)
                {
                    // If several docked items are ChartArea2, the last one's plot bounds are used.
                    dockPos = ((ChartArea2)visibleItems[i]).PlotBounds;
                }

                // The next item starts where this one ends along the layout axis.
                pos.X += pos.Width;
            }

            // if we had pane for docking - re-arrange floating components inside pane.
            if (!dockPos.IsEmpty)
            {
                // Floating items go into the plot bounds when a ChartArea2 gave non-empty bounds,
                // otherwise into the full rectangle.
                this.ArrangeFloatingItems(g, dockPos);
            }
            else
            {
                this.ArrangeFloatingItems(g, rect);
            }
        }

        /// <summary>
        /// Sizes and aligns each floating item on its own, so floating items may overlap docked
        /// items and each other.
        /// </summary>
        private void ArrangeFloatingItems(IRenderContext2 g, RectangleF rect)
        {
            foreach (var c in this.VisibleItems)
            {
                var i = (LegendLayoutOptions)this.layouts[this.items.IndexOf(c)];
                if (i.IsFloating)
                {
                    SizeF sz = SizeF.Empty;
                    sz.Width = Math.Max((float)Math.Floor(c.MinSize.Width + i.MarginX > rect.Width + SHRINK_PIXEL_THRESHOLD ? rect.Width - i.MarginX : c.MinSize.Width), MIN_OBJ_SIZE);
                    sz.Height = Math.Max((float)Math.Floor(c.MinSize.Height + i.MarginY > rect.Height + SHRINK_PIXEL_THRESHOLD ? rect.Height - i.MarginY : c.MinSize.Height), MIN_OBJ_SIZE);
                    RectangleF r = new RectangleF(rect.Location, sz);

                    // Horizontally, Auto and the left variants sit MarginX from the left edge, and
                    // the right variants sit MarginX from the right edge.
                    if (i.FloatingAlignment == ChartAlignment.Auto || i.FloatingAlignment == ChartAlignment.Left || i.FloatingAlignment == ChartAlignment.BottomLeft || i.FloatingAlignment == ChartAlignment.TopLeft)
                    {
                        r.Offset(i.MarginX, 0);
                    }
                    else if (i.FloatingAlignment == ChartAlignment.Right || i.FloatingAlignment == ChartAlignment.BottomRight || i.FloatingAlignment == ChartAlignment.TopRight)
                    {
                        r.Offset(rect.Width - r.Width - i.MarginX, 0);
                    }

                    // The same rule applies vertically with MarginY, so Auto ends up placed like
                    // TopLeft.
                    if (i.FloatingAlignment == ChartAlignment.Auto || i.FloatingAlignment == ChartAlignment.Top || i.FloatingAlignment == ChartAlignment.TopLeft || i.FloatingAlignment == ChartAlignment.TopRight)
                    {
                        r.Offset(0, i.MarginY);
                    }
                    else if (i.FloatingAlignment == ChartAlignment.Bottom || i.FloatingAlignment == ChartAlignment.BottomRight || i.FloatingAlignment == ChartAlignment.BottomLeft)
                    {
                        r.Offset(0, rect.Height - r.Height - i.MarginY);
                    }

                    // Left, Right and Center are centred vertically, and Top, Bottom and Center
                    // horizontally; margins are not applied on the centred axis.
                    if (i.FloatingAlignment == ChartAlignment.Left || i.FloatingAlignment == ChartAlignment.Right || i.FloatingAlignment == ChartAlignment.Center)
                    {
                        r.Offset(0, (rect.Height - r.Height) / 2);
                    }

                    if (i.FloatingAlignment == ChartAlignment.Top || i.FloatingAlignment == ChartAlignment.Bottom || i.FloatingAlignment == ChartAlignment.Center)
                    {
                        r.Offset((rect.Width - r.Width) / 2, 0);
                    }

                    // Snaps the rectangle to whole units: the origin is floored and the size is
                    // ceiled.
                    r.Location = new PointF((float)Math.Floor(r.Left), (float)Math.Floor(r.Top));
                    r.Width = (float)Math.Ceiling(r.Width);
                    r.Height = (float)Math.Ceiling(r.Height);

                    c.SetBoundRect(g, r);
                }
            }
        }

        /// <summary>
        /// Calls Prepare on each visible child, then derives both minimum sizes. Example,
        /// horizontal: docked 100x30 and 50x40 plus a floating 80x20 with margin 10 give
        /// MinDockSize 150x40 and MinSize max(150,100) x max(40,40) = 150x40.
        /// </summary>
        public void Prepare(IRenderContext2 g)
        {
            this.ResetCaches();

            var sum_width = 0f;
            var sum_height = 0f;
            var max_width = 0f;
            var max_height = 0f;

            foreach (var c in this.VisibleItems)
            {
                c.Prepare(g);
                var minsize = c.MinSize;
                var layout = (LegendLayoutOptions)this.layouts[this.items.IndexOf(c)];

                // floating items are ignored when calculating whole control size
                if (layout.IsFloating)
                {
                    // A floating item adds its margin on both sides and counts only as a maximum,
                    // never toward the sum.
                    max_width = Math.Max(max_width, minsize.Width + (2 * layout.MarginX));
                    max_height = Math.Max(max_height, minsize.Height + (2 * layout.MarginY));
                }
                else if (this.orientation == Orientation.Horizontal)
                {
                    sum_width += minsize.Width;
                    sum_height = Math.Max(sum_height, minsize.Height);
                }
                else
                {
                    sum_width = Math.Max(sum_width, minsize.Width);
                    sum_height += minsize.Height;
                }
            }

            this.minDockSize = new SizeF(sum_width, sum_height);
            this.minSize = new SizeF(Math.Max(sum_width, max_width), Math.Max(sum_height, max_height));
        }

        /// <summary>
        /// check whether object is floating, can be used after prepare
        /// </summary>
        public bool IsObjectFloating(LayoutElement2 o)
        {
            // Returns false for an element that was never added.
            int i = this.items.IndexOf(o);
            return i >= 0 && ((LegendLayoutOptions)this.layouts[i]).IsFloating;
        }

        /// <summary>
        /// returns vertical elasticity
        /// </summary>
        public float VerticalElasticity
        {
            get
            {
                float elasticity;
                // Along the layout axis children stretch together, so their weights add; across it
                // the least elastic docked child limits the whole.
                if (this.orientation == Orientation.Vertical)
                {
                    elasticity = 0;
                    foreach (var c in this.DockedItems)
                    {
                        elasticity += c.VerticalElasticity;
                    }
                }
                else
                {
                    elasticity = MAX_ELASTICITY;
                    foreach (var c in this.DockedItems)
                    {
                        elasticity = Math.Min(elasticity, c.VerticalElasticity);
                    }
                }

                return elasticity;
            }
        }

        /// <summary>
        /// returns horizontal elasticity
        /// </summary>
        public float HorizontalElasticity
        {
            get
            {
                float elasticity;
                // Mirrors VerticalElasticity: summed when the layout is horizontal, otherwise the
                // minimum starting from MAX_ELASTICITY.
                if (this.orientation == Orientation.Horizontal)
                {
                    elasticity = 0;
                    foreach (var c in this.DockedItems)
                    {
                        elasticity += c.HorizontalElasticity;
                    }
                }
                else
                {
                    elasticity = MAX_ELASTICITY;
                    foreach (var c in this.DockedItems)
                    {
                        elasticity = Math.Min(elasticity, c.HorizontalElasticity);
                    }
                }

                return elasticity;
            }
        }
    }
}
