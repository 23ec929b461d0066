/*
 * Positions a floating legend group inside a container rectangle. The base class hands measured
 * item sizes to _layoutRectangle, which sums them along the stacking direction and keeps the
 * largest margin-inclusive size across it, optionally capping or fixing that thickness when
 * scrolling is on. It then places an origin-based rectangle and calls _fitToContainer. That method
 * has _layoutForWrapping build the padded outer box from fractional left/top offsets or group
 * alignment. If the content reaches or exceeds the space from _getVisibleSize, the box is
 * stretched to the container's far edge. The padded box and a copy of the container stay in
 * fields, read through outterRect and _containerRect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.DataVisualization.Chart
{
    using TypeScript;
    public class _FloatLegendListView : _BaseLegendListView
    {
        readonly GrapeCity.DataVisualization.Options.ILegendsOption legendsOption;
        /// <summary>
        /// containerRectangle is a copy of the container from the last _layoutRectangle call;
        /// outterRectangle is the padded box written by _layoutForWrapping and narrowed again by
        /// _fitToContainer.
        /// </summary>
        private IRectangle containerRectangle, outterRectangle;
        public _FloatLegendListView(ILegendLayerView legendLayerView, List<ILegendView> legendViews, GrapeCity.DataVisualization.Options.ILegendsOption legendsOption) : base(legendLayerView, legendViews)
        {
            this.legendsOption = legendsOption;
        }
        public IRectangle outterRect { get { return this.outterRectangle; } set { this.outterRectangle = value; } }
        public IRectangle _containerRect() { return this.containerRectangle; }
        /// <summary>
        /// Orientation follows the first legend view; a group with no views counts as horizontal.
        /// </summary>
        protected override bool _isVertical() { return (this._legendViews().Count > 0 ? this._legendViews()[0]._isVertical() : false); }
        /// <summary>
        /// Gives the room left for legend content: the container minus the part before the
        /// fractional left/top offset, minus group padding on both sides. Example: width 400, left
        /// 0.25, padding 5 left and 5 right gives 400 * 0.75 - 10 = 290.
        /// </summary>
        protected override ISize _getVisibleSize(ISize container)
        {
            var visibleSize = container.clone();
            var op = this.legendsOption;
            if (op.left != null)
            {
                visibleSize.width = container.width * (1.0 - ((op.left.Value)));
            }
            if (op.top != null)
            {
                visibleSize.height = container.height * (1.0 - ((op.top.Value)));
            }
            if (op.groupPadding != null)
            {
                visibleSize.width -= ((op.groupPadding.right.value) + (op.groupPadding.left.value));
                visibleSize.height -= ((op.groupPadding.top.value) + (op.groupPadding.bottom.value));
            }
            return visibleSize;
        }
        /// <summary>
        /// length starts at allSpace, so the value passed in is added to the summed item sizes;
        /// margins count only across the thickness, not along the length.
        /// </summary>
        protected override void _layoutRectangle(List<ISize> originalSizes, List<ISize> sizes, List<ILegendView> views, IRectangle containerRect, double allSpace)
        {
            this.containerRectangle = containerRect.clone();
            double length = allSpace, thickness = 0.0;
            for (int i = 0, len = views.Count; i < len; i++)
            {
                var view = ArrayExtension.get(views, i);
                var viewSize = ArrayExtension.get(sizes, i);
                var margin = view._margin();
                if (this._isVertical())
                {
                    length += viewSize.height;
                    thickness = Math.Max(((viewSize.width + (margin.left) + (margin.right))), thickness);
                }
                else
                {
                    length += viewSize.width;
                    thickness = Math.Max(((viewSize.height + (margin.top) + (margin.bottom))), thickness);
                }
            }
            ISize size;
            if (this._isVertical())
            {
                // When scrollable, a max width caps the thickness, otherwise a fixed width
                // replaces it; if both are set, only the max is used.
                if (this._scrollable())
                {
                    var maxWidth = this._groupMaxWidth();
                    var width = this._groupWidth();
                    if (maxWidth != null)
                    {
                        thickness = Math.min(maxWidth, thickness);
                    }
                    else if (width != null)
                    {
                        thickness = width.Value;
                    }
                }
                size = new Size(thickness, length);
            }
            else
            {
                if (this._scrollable())
                {
                    var maxHeight = this._groupMaxHeight();
                    var height = this._groupHeight();
                    if (maxHeight != null)
                    {
                        thickness = Math.min(maxHeight, thickness);
                    }
                    else if (height != null)
                    {
                        thickness = height.Value;
                    }
                }
                size = new Size(length, thickness);
            }
            // The rectangle starts at the origin with the computed size, and _fitToContainer moves
            // it afterwards, so this update must come first.
            this._updateRectangle(new Rect(0.0, 0.0, size.width, size.height));
            this._fitToContainer(containerRect);
        }
        /// <summary>
        /// Grows the current rectangle by group padding into the outer box, positions that box,
        /// then writes the padded-in position back onto the rectangle from _getRectangle. A
        /// fractional left or top offset takes precedence over the matching alignment.
        /// </summary>
        protected void _layoutForWrapping(IRectangle containerRect)
        {
            var rect = this._getRectangle();
            var op = this.legendsOption;
            var outterRect = rect.clone();
            double paddingLeft = 0, paddingTop = 0;
            if (op.groupPadding != null)
            {
                outterRect.width += ((op.groupPadding.left.value) + (op.groupPadding.right.value));
                outterRect.height += ((op.groupPadding.top.value) + (op.groupPadding.bottom.value));
                paddingLeft = op.groupPadding.left.value;
                paddingTop = op.groupPadding.top.value;
            }
            if (op.left != null)
            {
                // Example: container left 10 and width 400 with left 0.25 puts the box at 10 + 100
                // = 110.
                outterRect.left = containerRect.left + ((containerRect.width) * (op.left.Value));
            }
            else
            {
                // Any alignment value outside these three cases leaves the left edge as cloned
                // from the rectangle.
                switch (op.groupHAlign)
                {
                    case GrapeCity.DataVisualization.Options.HAlign.Left:
                        {
                            outterRect.left = containerRect.left;
                        }
                        break;
                    case GrapeCity.DataVisualization.Options.HAlign.Center:
                        {
                            // Centres the padded box, so the padding is split around the
                            // container's midpoint.
                            outterRect.left = containerRect.left + ((containerRect.width) / 2.0) - ((outterRect.width) / 2.0);
                        }
                        break;
                    case GrapeCity.DataVisualization.Options.HAlign.Right:
                        {
                            outterRect.left = containerRect.right - outterRect.width;
                        }
                        break;
                }
            }
            if (op.top != null)
            {
                outterRect.top = containerRect.top + ((containerRect.height) * (op.top.Value));
            }
            else
            {
                // As with the horizontal case, other alignment values leave top unchanged.
                switch (op.groupVAlign)
                {
                    case GrapeCity.DataVisualization.Options.VAlign.Top:
                        {
                            outterRect.top = containerRect.top;
                        }
                        break;
                    case GrapeCity.DataVisualization.Options.VAlign.Middle:
                        {
                            outterRect.top = containerRect.top + ((containerRect.height) / 2.0) - ((outterRect.height) / 2.0);
                        }
                        break;
                    case GrapeCity.DataVisualization.Options.VAlign.Bottom:
                        {
                            outterRect.top = containerRect.bottom - outterRect.height;
                        }
                        break;
                }
            }
            rect.left = outterRect.left + paddingLeft;
            rect.top = outterRect.top + paddingTop;
            this.outterRect = outterRect;
        }
        /// <summary>
        /// Runs _layoutForWrapping first so outterRect exists before either axis is stretched here.
        /// </summary>
        private void _fitToContainer(IRectangle containerRect)
        {
            this._layoutForWrapping(containerRect);
            var rect = this._getRectangle();
            var op = this.legendsOption;
            var visibleSize = this._getVisibleSize(containerRect.size);
            // When the content is at least as tall as the visible room, both boxes run from the
            // top offset, or the container top, down to the container bottom. The inner rectangle
            // then gives up the top and bottom padding.
            if (visibleSize.height <= rect.height)
            {
                double top = containerRect.top, bottom = containerRect.bottom;
                if (op.top != null)
                {
                    top = containerRect.top + ((containerRect.height) * ((op.top.Value)));
                }
                this.outterRect.top = top;
                this.outterRect.height = bottom - top;
                rect.top = top;
                rect.height = bottom - rect.top;
                if (op.groupPadding != null)
                {
                    rect.top += op.groupPadding.top.value;
                    rect.height = rect.height - op.groupPadding.bottom.value - op.groupPadding.top.value;
                }
            }
            // Same stretch across the width: from the left offset, or the container left, to the
            // container's right edge, with the inner rectangle inset by left and right padding.
            if (visibleSize.width <= rect.width)
            {
                double left = containerRect.left, right = containerRect.right;
                if (op.left != null)
                {
                    left = containerRect.left + ((containerRect.width) * (op.left.Value));
                }
                this.outterRect.left = left;
                this.outterRect.width = right - left;
                rect.left = left;
                rect.width = right - rect.left;
                if (op.groupPadding != null)
                {
                    rect.left += op.groupPadding.left.value;
                    rect.width = rect.width - op.groupPadding.right.value - op.groupPadding.left.value;
                }
            }
        }
    }
}
