/*
 * Arranges chart elements inside a host element as a stack along one axis, with ItemPlacement
 * describing how each child is placed. Docked children sit one after another along the axis and
 * share its length by elasticity. Floating children are positioned over the docked area by an
 * alignment and margins. Prepare runs each visible child's Prepare and sums minimum sizes;
 * RecalcLayout then reads each child's MinSize to assign its bounds. Placements are kept in a
 * table keyed by each child's index in the items collection, and two cached child arrays are
 * cleared whenever children or placements change.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    /// <summary>
    /// Placement for one child of a StackLayout: either docked, with a cross-axis alignment and an
    /// optional length cap, or floating, with an alignment and margins. A default-constructed value
    /// is docked and Near-aligned, with zero margins and no cap.
    /// </summary>
    internal struct ItemPlacement
    {
        /// <summary>
        /// Caps a non-elastic docked child's length along the stack axis, as a fraction of the
        /// layout length; 0 means no cap. Example: 0.25 in a 400-wide horizontal stack limits the
        /// child to 100.
        /// </summary>
        private float maxWidthRatio;
        public float MaxWidthRatio
        {
            get { return maxWidthRatio; }
            set { maxWidthRatio = value; }
        }

        public bool IsFloating;
        public StackLayout.Alignment Alignment;
        public Alignment FloatingAlignment;
        public int MarginX;
        public int MarginY;

        /// <summary>
        /// Docked placement with the given cross-axis alignment and no length cap.
        /// </summary>
        public ItemPlacement(StackLayout.Alignment alignment)
        {
            IsFloating = false;
            Alignment = alignment;
            FloatingAlignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Auto;
            MarginX = MarginY = 0;
            maxWidthRatio = 0;
        }

        /// <summary>
        /// Floating placement; negative margins are clamped to zero.
        /// </summary>
        public ItemPlacement(Alignment alignment, int marginX, int marginY)
        {
            IsFloating = true;
            FloatingAlignment = alignment;
            MarginX = Math.Max(0, marginX);
            MarginY = Math.Max(0, marginY);
            Alignment = StackLayout.Alignment.Near;
            maxWidthRatio = 0;
        }
    }

    internal sealed class StackLayout
    {
        internal enum Orientation
        {
            Vertical,
            Horizontal
        }

        internal enum Alignment
        {
            Near,
            Center,
            Far
        }

        /// <summary>
        /// Starting value when taking the minimum of the children's cross-axis elasticity, so a
        /// stack with no docked children reports this value across its axis.
        /// </summary>
        private const float MAX_ELASTICITY = 1000.0f;
        private const int SHRINK_PIXEL_THRESHOLD = 5; //don't shrink object less than this value
        private const int MIN_OBJ_SIZE = 2; //this is the limit for object size
        private SizeF minSize;
        private ChartItemCollection items;
        private Orientation orientation;
        /// <summary>
        /// Maps each child's index in items to its boxed ItemPlacement.
        /// </summary>
        private Hashtable alignments;
        private ChartElementBase host;
        /// <summary>
        /// Built lazily and cleared by ResetCache.
        /// </summary>
        private ChartElementBase[] visibleItems;
        private ChartElementBase[] dockedItems;
        /// <summary>
        /// Docked-only minimum size from the latest Prepare; MinSize also covers floating children.
        /// </summary>
        private SizeF minDockSize = Size.Empty;

        private StackLayout(ChartElementBase region, Orientation orientation)
        {
            this.items = new ChartItemCollection();
            this.orientation = orientation;
            this.alignments = new Hashtable();
            this.host = region;
        }

        /// <summary>
        /// Building a layout this way also installs it on the region, replacing whatever layout the
        /// region had.
        /// </summary>
        public static StackLayout CreateLayout(ChartElementBase region, Orientation orientation)
        {
            StackLayout retVal = new StackLayout(region, orientation);
            region.Layout = retVal;
            return retVal;
        }

        public Orientation LayoutOrientation
        {
            get { return this.orientation; }
        }

        public ChartElementBase Host
        {
            get { return this.host; }
        }

        public SizeF MinSize
        {
            get { return this.minSize; }
        }

        public SizeF MinDockSize
        {
            get { return this.minDockSize; }
        }

        public StackLayout AddComponent(ChartElementBase component, ItemPlacement alignment)
        {
            // Adding a child that is already present only replaces its placement; its index, and
            // so its position in the stack, is kept.
            int idx = this.items.IndexOf(component);
            if (idx < 0)
            {
                idx = this.items.Add(component);
                // Parent is set only when the child is first added.
                component.Parent = this.Host;
            }

            alignments[idx] = alignment;
            // The cached visible and docked arrays must be rebuilt after any change.
            this.ResetCache();
            return this;
        }

        public StackLayout AddComponent(ChartElementBase component, Alignment alignment)
        {
            this.AddComponent(component, new ItemPlacement(alignment));
            return this;
        }

        public StackLayout AddComponent(ChartElementBase component)
        {
            // new ItemPlacement() gives a docked, Near-aligned placement.
            this.AddComponent(component, new ItemPlacement());
            return this;
        }

        private void ResetCache()
        {
            this.visibleItems = null;
            this.dockedItems = null;
        }

        public ChartElementBase[] VisibleItems
        {
            get
            {
                // Visibility is read once and cached. A child shown or hidden later is picked up
                // only after ResetCache, which both AddComponent and Prepare call.
                if (visibleItems == null)
                {
                    System.Collections.ArrayList items = new System.Collections.ArrayList();
                    foreach (ChartElementBase obj in this.items)
                    {
                        if (obj.Visible)
                        {
                            items.Add(obj);
                        }
                    }

                    this.visibleItems = (ChartElementBase[])items.ToArray(typeof(ChartElementBase));
                }

                return this.visibleItems;
            }
        }

        private ChartElementBase[] DockedItems
        {
            get
            {
                if (this.dockedItems == null)
                {
                    System.Collections.ArrayList items = new System.Collections.ArrayList();
                    for (int i = 0; i < this.items.Count; i++)
                    {
                        ChartElementBase obj = this.items[i] as ChartElementBase;
                        ItemPlacement alignment = (ItemPlacement)this.alignments[i];
                        // Docked means visible and not floating; the order follows insertion
                        // order.
                        if (obj.Visible && !alignment.IsFloating)
                        {
                            items.Add(obj);
                        }
                    }

                    this.dockedItems = (ChartElementBase[])items.ToArray(typeof(ChartElementBase));
                }

                return this.dockedItems;
            }
        }

        /// <summary>
        /// Assigns bounds to the docked children in stack order, then places the floating ones. The
        /// work is done in a horizontal frame, with X along the stack and Y across it, and the axes
        /// are swapped at the end for a vertical stack.
        /// </summary>
        public void RecalcLayout(LayoutDevice device, RectangleF layoutRect)
        {
            ChartElementBase[] objs = this.DockedItems;
            int cnt = objs.Length;
            float[] sizes = new float[cnt];
            float[] measured = new float[cnt];
            float[] elastics = new float[cnt];
            float[] oelastics = new float[cnt];
            float[] ratios = new float[cnt];
            float avSize, measSize, elSum, oelSum;
            RectangleF dockRect = RectangleF.Empty;
            for (int i = 0; i < cnt; i++)
            {
                ChartElementBase obj = objs[i];
                ItemPlacement alignment = (ItemPlacement)this.alignments[this.items.IndexOf(obj)];
                if (this.orientation
                    == Orientation.Vertical)
                {
                    // The starting length is the child's minimum along the axis; the cross size is
                    // its minimum, clamped to the available cross extent.
                    sizes[i] = obj.MinSize.Height;
                    measured[i] = Math.Min(obj.MinSize.Width, layoutRect.Width);
                    elastics[i] = obj.VerticalElasticity;
                    oelastics[i] = obj.HorizontalElasticity;
                }
                else
                {
                    sizes[i] = obj.MinSize.Width;
                    measured[i] = Math.Min(obj.MinSize.Height, layoutRect.Height);
                    elastics[i] = obj.HorizontalElasticity;
                    oelastics[i] = obj.VerticalElasticity;
                }
                // The ratio cap applies only to non-elastic children.
                ratios[i] = elastics[i] == 0f ? alignment.MaxWidthRatio : 0.0f;
            }

            if (this.orientation == Orientation.Vertical)
            {
                elSum = measSize = layoutRect.Height;
                avSize = layoutRect.Width;
                // When the orientations match, the layout's elasticity is the sum of its docked
                // children's elasticities along the axis. It is therefore positive whenever any
                // child is elastic, which makes it a safe divisor below.
                oelSum = this.VerticalElasticity;
            }
            else
            {
                elSum = measSize = layoutRect.Width;
                avSize = layoutRect.Height;
                oelSum = this.HorizontalElasticity;
            }

            for (int i = 0; i < cnt; i++)
            {
                // Fixed children keep their minimum length, capped by their ratio. Elastic
                // children start at zero and take only leftover space; elSum ends as that
                // leftover.
                if (elastics[i] == 0f)
                {
                    if (ratios[i] > 0)
                    {
                        sizes[i] = Math.Min(sizes[i], measSize * ratios[i]);
                    }
                }
                else
                {
                    sizes[i] = 0f;
                }

                elSum -= sizes[i];
            }

            if (elSum < 0f)
            {
                // The fixed children overflow, so all sizes scale by measSize over their total.
                // Example: a length of 100 with fixed children of 80 and 70 gives elSum -50 and k
                // = 100/150, so the sizes become 53.3 and 46.7; elastic children stay at 0.
                float k = measSize / (measSize - elSum);
                for (int i = 0; i < cnt; i++)
                {
                    sizes[i] *= k;
                }
            }
            else if (elSum > 0f)
                for (int i = 0; i < cnt; i++)
                {
                    if (elastics[i] > 0f)
                    {
                        // The leftover is split by each child's share of the elasticity and
                        // floored. Example: a length of 100 with one fixed child of 40 and elastic
                        // children of 1 and 3 leaves 60, giving 15 and 45.
                        sizes[i] = (float)Math.Floor(elSum * elastics[i] / oelSum);
                    }
                }

            RectangleF area = RectangleF.Empty;
            for (int i = 0; i < cnt; i++)
            {
                area.Width = sizes[i];
                // A child that is elastic across the axis fills the whole cross extent; otherwise
                // it gets its measured size and is aligned. Example: cross extent 50 and measured
                // 20 give Y = 15 for Center, 30 for Far, and 0 for Near.
                if (oelastics[i] > 0f)
                {
                    area.Y = 0f;
                    area.Height = avSize;
                }
                else
                {
                    area.Y = 0f;
                    area.Height = measured[i];
                    ItemPlacement alignment = (ItemPlacement)this.alignments[this.items.IndexOf(objs[i])];
                    switch (alignment.Alignment)
                    {
                        case Alignment.Center:
                            {
                                area.Y = (avSize - area.Height) / 2;
                                break;
                            }

                        case Alignment.Far:
                            {
                                area.Y = avSize - area.Height;
                                break;
                            }
                    }
                }

                RectangleF r1 = area;
                if (this.orientation == Orientation.Vertical)
                {
                    // For a vertical stack, position and size are swapped back into real axes.
                    r1 = new RectangleF(r1.Y, r1.X, r1.Height, r1.Width);
                }

                r1.Offset(layoutRect.Location);
                objs[i].SetBoundRect(device, r1);
                // The DockRect of the last docked BoundedRegion, if there is one, becomes the area
                // for floating children.
                if (objs[i] is BoundedRegion) dockRect = (objs[i] as BoundedRegion).DockRect;
                // Children follow one another with no gap between them.
                area.X += area.Width;
            }

            // Floating children use the dock rectangle when one was found, and the whole layout
            // rectangle otherwise.
            if (!dockRect.IsEmpty)
            {
                this.LayoutFloating(device, dockRect);
            }
            else this.LayoutFloating(device, layoutRect);
        }

        private void LayoutFloating(LayoutDevice device, RectangleF layoutRect)
        {
            ChartElementBase[] objs = this.VisibleItems;
            foreach (ChartElementBase item in objs)
            {
                ItemPlacement alignment = (ItemPlacement)this.alignments[this.items.IndexOf(item)];
                if (alignment.IsFloating)
                {
                    SizeF floatingSize = SizeF.Empty;
                    // A floating child is shrunk to the available space minus its margin only when
                    // it overflows by more than SHRINK_PIXEL_THRESHOLD. Its size is floored and
                    // never drops below MIN_OBJ_SIZE. Example: with width 100 and margin 4, a
                    // minimum width of 102 needs 106, which exceeds 105, so it shrinks to 96; a
                    // minimum of 101 needs 105 and stays at 101.
                    floatingSize.Width = Math.Max((float)Math.Floor((item.MinSize.Width + alignment.MarginX > layoutRect.Width + SHRINK_PIXEL_THRESHOLD) ? layoutRect.Width - alignment.MarginX : item.MinSize.Width), MIN_OBJ_SIZE);
                    floatingSize.Height = Math.Max((float)Math.Floor((item.MinSize.Height + alignment.MarginY > layoutRect.Height + SHRINK_PIXEL_THRESHOLD) ? layoutRect.Height - alignment.MarginY : item.MinSize.Height), MIN_OBJ_SIZE);

                    RectangleF floatingRect = new RectangleF(layoutRect.Location, floatingSize);

                    // Horizontal position: Auto and the left alignments sit MarginX from the left
                    // edge, and the right alignments sit MarginX from the right edge; the rest are
                    // centered below.
                    if (alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Auto || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Left || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomLeft || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopLeft)
                    {
                        floatingRect.Offset(alignment.MarginX, 0);
                    }
                    else if (alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Right || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomRight || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopRight)
                    {
                        floatingRect.Offset(layoutRect.Width - floatingRect.Width - alignment.MarginX, 0);
                    }

                    // Vertical position follows the same rule with MarginY: Auto and the top
                    // alignments measure from the top, and the bottom alignments measure from the
                    // bottom.
                    if (alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Auto || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Top || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopLeft || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopRight)
                    {
                        floatingRect.Offset(0, alignment.MarginY);
                    }
                    else if (alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Bottom || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomRight || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomLeft)
                    {
                        floatingRect.Offset(0, layoutRect.Height - floatingRect.Height - alignment.MarginY);
                    }

                    // Left, Right and Center are centered vertically with no vertical margin; Top,
                    // Bottom and Center are centered horizontally with no horizontal margin.
                    if (alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Left || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Right || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center)
                    {
                        floatingRect.Offset(0, (layoutRect.Height - floatingRect.Height) / 2);
                    }

                    if (alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Top || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Bottom || alignment.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center)
                    {
                        floatingRect.Offset((layoutRect.Width - floatingRect.Width) / 2, 0);
                    }

                    // The location is floored and the size rounded up to whole units before the
                    // bounds are set.
                    floatingRect.Location = new PointF((float)Math.Floor(floatingRect.Left), (float)Math.Floor(floatingRect.Top));
                    floatingRect.Width = (float)Math.Ceiling(floatingRect.Width);
                    floatingRect.Height = (float)Math.Ceiling(floatingRect.Height);
                    item.SetBoundRect(device, floatingRect);
                }
            }
        }

        /// <summary>
        /// Clears the caches, prepares each visible child, and derives the minimum sizes. Docked
        /// children add up along the axis and take the maximum across it; each floating child needs
        /// its size plus its margin on both sides. Example: a horizontal stack with docked 30x10
        /// and 20x15 and a floating 40x10 with margins of 5 gives MinDockSize 50x15 and MinSize
        /// 50x20.
        /// </summary>
        public void Prepare(LayoutDevice device)
        {
            this.ResetCache();
            float totalWidth = 0;
            float totalHeight = 0;
            float totalFloatingWidth = 0;
            float totalFloatingHeight = 0;
            ChartElementBase[] objs = this.VisibleItems;
            foreach (ChartElementBase obj in objs)
            {
                obj.Prepare(device);
                SizeF size = obj.MinSize;
                ItemPlacement alignment = (ItemPlacement)this.alignments[this.items.IndexOf(obj)];
                if (alignment.IsFloating)
                {
                    totalFloatingWidth = Math.Max(totalFloatingWidth, size.Width + 2 * alignment.MarginX);
                    totalFloatingHeight = Math.Max(totalFloatingHeight, size.Height + 2 * alignment.MarginY);
                }
                else if (this.orientation == Orientation.Horizontal)
                {
                    totalWidth += size.Width;
                    totalHeight = Math.Max(totalHeight, size.Height);
                }
                else
                {
                    totalWidth = Math.Max(totalWidth, size.Width);
                    totalHeight += size.Height;
                }
            }

            this.minDockSize = new SizeF(totalWidth, totalHeight);
            this.minSize = new SizeF(Math.Max(totalWidth, totalFloatingWidth), Math.Max(totalHeight, totalFloatingHeight));
        }

        public bool IsObjectFloating(ChartElementBase region)
        {
            int idx = this.items.IndexOf(region);
            // A child that is not in this layout counts as not floating.
            return (idx >= 0 && ((ItemPlacement)this.alignments[idx]).IsFloating);
        }

        public float VerticalElasticity
        {
            get
            {
                // Along the stack axis, elasticities add; across it, the stack is only as elastic
                // as its least elastic docked child. With no docked children, this gives 0 along
                // the axis and MAX_ELASTICITY across it.
                float vert;
                if (this.orientation == Orientation.Vertical)
                {
                    vert = 0.0f;
                    foreach (ChartElementBase obj in this.DockedItems)
                    {
                        vert += obj.VerticalElasticity;
                    }
                }
                else
                {
                    vert = MAX_ELASTICITY;
                    foreach (ChartElementBase obj in this.DockedItems)
                    {
                        vert = Math.Min(vert, obj.VerticalElasticity);
                    }
                }

                return vert;
            }
        }

        public float HorizontalElasticity
        {
            get
            {
                // Same rule as VerticalElasticity, with the axes swapped.
                float horiz;
                if (this.orientation == Orientation.Horizontal)
                {
                    horiz = 0f;
                    foreach (ChartElementBase obj in this.DockedItems)
                    {
                        horiz += obj.HorizontalElasticity;
                    }
                }
                else
                {
                    horiz = MAX_ELASTICITY;
                    foreach (ChartElementBase obj in this.DockedItems)
                    {
                        horiz = Math.Min(horiz, obj.HorizontalElasticity);
                    }
                }

                return horiz;
            }
        }
    }
}
