/*
 * Lays out, draws, hit-tests and scrolls a group of legend views that share one legend layer and
 * plot area. During layout each legend is measured at unbounded size. When the group holds a
 * single legend, its cross-axis size is limited by the width or height options. Both size lists go
 * to the subclass's _layoutRectangle, and a vertical or horizontal layouter then positions the
 * rectangles before each legend is laid out in its own. After layout, the legends' logical extent
 * is compared with the part of the list inside the plot area. That comparison decides whether a
 * scrollable container is rebuilt. Subclasses supply the orientation and the _layoutRectangle
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseLegendListView : _ScrollableView<ILegendLayerView>, ILegendListView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IDisposable, IScrollableContainerOwner
    {
        private readonly string _class = "gcdv-legends";
        /// <summary>
        /// Overflow threshold for scrolling: for example, a logic width of 200.4 against a visible
        /// width of 200 overflows by only 0.4, so no scrolling on that axis.
        /// </summary>
        private readonly double _minDelta = 0.5;

        /// <summary>
        /// The caller's list is stored by reference, not copied, and is the list used for layout,
        /// rendering, hit testing and disposal.
        /// </summary>
        private readonly List<ILegendView> _legendViewList;
        /// <summary>
        /// Non-null only while the last layout found overflowing content; rebuilt on every layout
        /// and released in dispose.
        /// </summary>
        private IScrollableContainer _scrollableContainer;

        protected abstract bool _isVertical();
        /// <summary>
        /// Called from _layoutInnerContent after measurement and before positioning; originalSizes,
        /// sizes and views are index-aligned, and allSpace is the total margin from __maxMargin.
        /// </summary>
        protected abstract void _layoutRectangle(List<ISize> originalSizes, List<ISize> sizes, List<ILegendView> views, IRectangle containerRect, double allSpace);

        public _BaseLegendListView(ILegendLayerView legendLayerView, List<ILegendView> legendViews) : base(legendLayerView)
        {            
            this._legendViewList = legendViews;

            foreach (var view in legendViews)
            {
                // Each legend is given this list as its parent view.
                view._internalParentView(this);
            }
        }

        public IPlotAreaView _getPlotAreaView()
        {
            return this._getLegendLayerView()._getPlotAreaView();
        }

        /// <summary>
        /// The visible part of the list is where its rectangle overlaps the plot area; scrolling,
        /// scrollbars and hit testing all use this area.
        /// </summary>
        protected IRectangle _getScrollRect()
        {
            return _RectangleUtility._intersectionOfRectangle(
                _getPlotAreaView()._getRectangle(), this._getRectangle()
            );
        }

        public List<ILegendView> _legendViews()
        {
            return this._legendViewList;
        }

        protected override string _getClassName()
        {
            return this._class;
        }

        /// <summary>
        /// The plot-area legend option wins, then the global config option; when neither sets
        /// wrapping the result is true.
        /// </summary>
        protected bool _wrapping()
        {
            if (this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.wrapping != null)
            {
                return this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.wrapping.Value;
            }
            if (this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.wrapping != null)
            {
                return this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.wrapping.Value;
            }
            return true;
        }

        /// <summary>
        /// Resolves each legend's width option, with percentages taken of the plot area width, and
        /// keeps the largest. For example, 0.5 of a 400-wide plot area (200) and a 150 pixel width
        /// give 200. Returns null when no legend sets a width.
        /// </summary>
        public double? _groupWidth()
        {            
            double? w = null;
            var widths = this._legendViews().map(view => view._option.width);

            foreach (var width in widths)
            {
                if (width == null)
                {
                    continue;
                }
                Double? realWidth = null;
                switch (width.type)
                {
                    case ValueOptionType.Percentage:
                        realWidth = width.value * this._getPlotAreaView()._getRectangle().width;
                        break;
                    case ValueOptionType.Pixel:
                        realWidth = width.value;
                        break;
                    default:
                        break;
                }
                if (w != null)
                {
                    w = Math.max(w, realWidth);
                }
                else
                {
                    w = realWidth;
                }
            }
            return w;
        }

        /// <summary>
        /// Resolves each maxWidth like _groupWidth but keeps the smallest, so 0.5 of 400 (200) and
        /// 150 pixels give 150.
        /// </summary>
        public double? _groupMaxWidth()
        {
            double? w = null;
            var widths = this._legendViews().map(view => view._option.maxWidth);

            foreach (var width in widths)
            {
                if (width == null)
                {
                    continue;
                }
                Double? realWidth = null;
                switch (width.type)
                {
                    case ValueOptionType.Percentage:
                        realWidth = width.value * this._getPlotAreaView()._getRectangle().width;
                        break;
                    case ValueOptionType.Pixel:
                        realWidth = width.value;
                        break;
                    default:
                        break;
                }
                if (w != null)
                {
                    w = Math.min(w, realWidth);
                }
                else
                {
                    w = realWidth;
                }
            }
            return w;
        }

        /// <summary>
        /// Largest resolved height, with percentages taken of the plot area height; null when no
        /// legend sets one.
        /// </summary>
        public double? _groupHeight()
        {
            double? h = null;
            var heights = this._legendViews().map(view => view._option.height);

            foreach (var height in heights)
            {
                if (height == null)
                {
                    continue;
                }
                double? realHeight = null;
                switch (height.type)
                {
                    case ValueOptionType.Percentage:
                        realHeight = height.value * this._getPlotAreaView()._getRectangle().height;
                        break;
                    case ValueOptionType.Pixel:
                        realHeight = height.value;
                        break;
                    default:
                        break;
                }
                if (h != null)
                {
                    h = Math.max(h, realHeight);
                }
                else
                {
                    h = realHeight;
                }
            }
            return h;
        }

        /// <summary>
        /// Resolves each maxHeight against the plot area height and keeps the largest value, unlike
        /// _groupMaxWidth, which keeps the smallest.
        /// </summary>
        public double? _groupMaxHeight()
        {
            double? h = null;
            var heights = this._legendViews().map(view => view._option.maxHeight);

            foreach (var height in heights)
            {
                if (height == null)
                {
                    continue;
                }
                Double? realHeight = null;
                switch (height.type)
                {
                    case ValueOptionType.Percentage:
                        realHeight = height.value * this._getPlotAreaView()._getRectangle().height;
                        break;
                    case ValueOptionType.Pixel:
                        realHeight = height.value;
                        break;
                    default:
                        break;
                }
                if (h != null)
                {
                    h = Math.max(h, realHeight);
                }
                else
                {
                    h = realHeight;
                }
            }
            return h;
        }

        protected bool _scrollable()
        {
            // Only groups with more than one legend can scroll; groups of that size also skip the
            // size limits in _inflateLegendSize.
            return this._legendViews().Count > 1;
        }        

        public override bool _canScroll()
        {
            if (!base._canScroll())
            {
                return false;
            }
            if (!this._scrollable())
            {
                return false;
            }
            var visibleRect = this._getScrollRect();
            var size = this._getLogicSize();
            // Scrolling is possible when either axis overflows the visible area by at least
            // _minDelta.
            var res = size.width - visibleRect.width >= this._minDelta || size.height - visibleRect.height >= this._minDelta;
            return res;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            // The previous container is disposed first, so none is left behind once the content
            // fits again.
            if (this._scrollableContainer != null)
            {
                this._scrollableContainer.dispose();
                this._scrollableContainer = null;
            }
            // _canScroll reads the legends' rectangles through _getLogicSize, so this check
            // follows the base layout.
            if (this._canScroll())
            {
                this._scrollableContainer = new Chart._ScrollableContainer(this);
            }
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The rectangle is cloned so clamping negative sizes to zero does not change the
            // caller's rectangle.
            rectangle = rectangle.clone();
            if (rectangle.width < 0) { rectangle.width = 0; }
            if (rectangle.height < 0) { rectangle.height = 0; }

            var legendViews = this._legendViews();
            // allSpace is the total margin along the stacking axis. It is computed once and passed
            // to both LegendLayout2 and _layoutRectangle.
            var allSpace = this.__maxMargin(legendViews, this._isVertical());
            var legendLayout = new LegendLayout2(this._getVisibleSize(rectangle.size), this._isVertical(), allSpace);
            legendLayout.MeasureLegends(render, legendViews);

            // Measured separately from LegendLayout2: index 0 holds the natural sizes and index 1
            // the sizes after _inflateLegendSize.
            var sizesArr = this.__measureLegendViewsAndRealSizes(render, legendViews);
            var originalSizes = sizesArr[0];
            var sizes = sizesArr[1];

            this._layoutRectangle(originalSizes, sizes, legendViews, rectangle, allSpace);

            var rectangleInCtx = this.__createLegendListViewLayouter(this._getRectangle());

            // Rectangles start at the origin with the inflated sizes. The same objects pushed into
            // the layouter are later passed to each legend's _layout.
            var rectangles = sizes.map<IRectangle, ISize>(size => new Rect(0, 0, size.width, size.height));

            for (var i = 0; i < legendViews.Count; i++)
            {
                rectangleInCtx.push(legendViews[i], rectangles[i]);
            }

            rectangleInCtx.layout();

            for (var i = 0; i < legendViews.Count; i++)
            {
                var rectangle2 = rectangles[i];
                // The natural size is exposed on the context only while its own legend lays out,
                // then cleared so no later layout sees a stale value.
                context._originalLegendSize = originalSizes[i];
                legendViews[i]._layout(render, rectangle2, context);
                context._originalLegendSize = null;
            }
        }

        protected virtual ISize _getVisibleSize(ISize container)
        {
            // By default the whole container is visible; subclasses may return a smaller size for
            // LegendLayout2.
            return container.clone();
        }

        private ILegendListViewLayouter __createLegendListViewLayouter(IRectangle rectangle)
        {
            // Vertical lists use LegendListViewLayouter; horizontal lists use LegendListLayouter.
            if (this._isVertical())
            {
                return new LegendListViewLayouter(rectangle);
            }
            return new LegendListLayouter(rectangle);
        }

        /// <summary>
        /// Returns a copy of the measured size. With more than one legend it is unchanged.
        /// Otherwise only the cross axis is adjusted: vertically, a 300-wide legend with a 250 max
        /// width becomes 250, and with no max but a width of 180 it becomes 180 even if it measured
        /// wider. Horizontal lists apply the same rule to heights.
        /// </summary>
        protected virtual ISize _inflateLegendSize(ISize origin, ILegendOption option)
        {
            var legendSize = origin.clone();

            if (this._scrollable())
            {
                return legendSize;
            }

            if (this._isVertical())
            {
                var groupWidth = this._groupWidth();
                var groupMaxWidth = this._groupMaxWidth();

                if (groupMaxWidth != null)
                {
                    legendSize.width = Math.Min(legendSize.width, (Double)groupMaxWidth.Value);
                }
                else if (groupWidth != null)
                {
                    legendSize.width = (Double)groupWidth.Value;
                }
            }
            else
            {
                var groupHeight = this._groupHeight();
                var groupMaxHeight = this._groupMaxHeight();

                if (groupMaxHeight != null)
                {
                    legendSize.height = Math.Min(legendSize.height, (Double)groupMaxHeight.Value);
                }
                else if (groupHeight != null)
                {
                    legendSize.height = (double)groupHeight.Value;
                }
            }

            return legendSize;
        }        

        private List<List<ISize>> __measureLegendViewsAndRealSizes(IRender render, List<ILegendView> legendViews)
        {
            var originalSizes = new List<ISize>();
            var realSizes = new List<ISize>();

            for (var i = 0; i < legendViews.Count; i++)
            {
                var view = legendViews[i];
                // An unbounded measure gives each legend its natural size before any limits apply.
                var originalSize = view._measure(render, new Size(double.MaxValue, double.MaxValue)).Size;
                originalSizes.push(originalSize);                        

                var realSize = this._inflateLegendSize(originalSize, view._option);

                realSizes.push(realSize);
            }
           
            return new List<List<ISize>> { originalSizes, realSizes }; 
        }

        /// <summary>
        /// The result is used as a bucket index 0 to 2 in __maxMargin: the vAlign index for
        /// vertical lists, the hAlign factor for horizontal ones.
        /// </summary>
        private double __getLegendAlignValue(ILegendView legendView)
        {
            if (this._isVertical())
            {
                return LegendListViewLayouter.GetAlignmentIndex(legendView._option.vAlign);
            }
            
            return LegendListLayouter.AlignmentFactor(legendView._option.hAlign);
        }

        private double __maxMargin(List<ILegendView> views, bool isVertical)
        {
            // One bucket per alignment value, so each legend's alignment must map to 0, 1 or 2.
            var legendViews = new List<List<ILegendView>> { new List<ILegendView>(), new List<ILegendView>(), new List<ILegendView>() };

            foreach (var legendView in views)
            {
                legendViews.get(this.__getLegendAlignValue(legendView)).push(legendView);
            }

            // The third bucket is reversed in place before concatenation, so its legends add their
            // margins in reverse order.
            legendViews.get(2).reverse();
            var newls = new List<ILegendView>();

            foreach (var group in legendViews)
            {
                foreach (var view in group)
                {
                    newls.push(view);
                }
            }

            // MarginCursor combines the margins in this ordered sequence along the chosen axis
            // into a single total.
            var mgr = new MarginCursor(newls.map(view => view._margin()), isVertical);

            return mgr.TotalMargin();
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {            
            foreach (var legendView in this._legendViewList)
            {
                // Legends with position None are neither drawn nor hit-tested.
                if (legendView._position() == LegendPosition.None)
                {
                    continue;
                }
                legendView._render(render, context);
            }
        }

        /// <summary>
        /// Logic size is the furthest right and bottom legend edge, margin included, measured from
        /// the list's own left and top. For example, with left 10 and a legend whose right is 110
        /// and right margin is 5, the width is 105. An empty list gives 0 by 0.
        /// </summary>
        public override ISize _getLogicSize()
        {
            var rectangle = this._getRectangle();
            var legendViews = this._legendViews();

            if (legendViews.Count == 0)
            {
                return new Size(0, 0);
            }

            var width = double.MinValue;
            var height = double.MinValue;
            var x = rectangle.left;
            var y = rectangle.top;

            foreach (var legendView in legendViews)
            {
                var r = legendView._getRectangle();
                var margin = legendView._margin();

                width = Math.Max(width, r.right + margin.right - x);
                height = Math.Max(height, r.bottom + margin.bottom - y);
            }

            var outerSize = new Size(width, height);

            return outerSize;
        }

        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {            
            // concat() copies the list before reverse(), so the stored order is untouched. Later
            // legends are tested first and the first hit is returned, before falling back to the
            // base hit test.
            foreach (var legendView in this._legendViewList.concat().reverse())
            {
                if (legendView._position() == LegendPosition.None)
                {
                    continue;
                }
                var result = legendView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            return base._hitTestContent(point, currentZLevel, prediction);
        }

        public ILegendLayerView _getLegendLayerView()
        {
            return this._ownerView;
        }

        /// <summary>
        /// Builds a scrollbar for the visible area and logic size; returns null when the chart view
        /// has no DOM manager.
        /// </summary>
        public IScrollbar _createScrollbar(Orientation orientation)
        {
            var domMgr = _DvViewUtility._domManager(this._getPlotAreaView()._getDvView());
            if (domMgr != null)
            {
                return _ScrollUtility._buildScrollbar(orientation, this._getScrollRect(), this._getLogicSize(), domMgr);
            }
            return null;
        }

        public bool _isHitTested(double x, double y)
        {
            // Points outside the plot-clipped area never count as hits, even if they lie inside
            // the list rectangle.
            var clipRect = this._getScrollRect();
            return clipRect.contains(new Point(x, y));
        }

        public void dispose()
        {
            // Releases the scroll container before disposing every legend in the list.
            if (this._scrollableContainer != null)
            {
                this._scrollableContainer.dispose();
                this._scrollableContainer = null;
            }
            foreach (var legendView in this._legendViews())
            {
                legendView.dispose();
            }
        }      
    }
}
