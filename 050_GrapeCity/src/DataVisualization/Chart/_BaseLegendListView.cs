/*
 * Lays out, draws, hit-tests and scrolls a group of legend views that share one legend layer
 * inside a plot area. The constructor makes this list the parent of each legend view. Inner layout
 * clamps the content rectangle, derives the total margin space from the legends grouped by
 * alignment, and runs a phase layouter. It then measures every legend at unbounded size and fits
 * those sizes to group width or height options when there is at most one legend. After the
 * subclass hook `_layoutRectangle` runs, a stack or inline resizer positions each legend, and each
 * legend lays itself out in that rectangle. After every layout the old scroll container is
 * disposed, and a new one is built only when the content is larger than the visible scroll area.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public abstract class _BaseLegendListView : _ScrollableView<ILegendLayerView>, ILegendListView, IScrollableContainerOwner {
        //#region fields

        private readonly string className = "gcdv-legends";

        /// <summary>
        /// Content must be larger than the scroll rectangle by at least this much in width or
        /// height before _canScroll returns true; for example, content 100.3 wide in a 100-wide
        /// rectangle does not scroll.
        /// </summary>
        private readonly double scrollTolerance = 0.5;

        /// <summary>
        /// The legends in constructor order. _legendViews returns this same list reference, and
        /// layout, rendering, hit testing and dispose all walk it.
        /// </summary>
        private readonly List<ILegendView> legendViews;

        /// <summary>
        /// Recreated on each _layoutContent call and disposed both there and in dispose; it stays
        /// null whenever _canScroll is false.
        /// </summary>
        private IScrollableContainer scrollableContainer;

        //#region protected abstract

        protected abstract bool _isVertical();

        /// <summary>
        /// Subclass hook called during inner layout after measuring. It gets the unbounded sizes,
        /// the fitted sizes, the views in the same order, the clamped content rectangle and the
        /// total margin space from _calculateAllSpace.
        /// </summary>
        protected abstract void _layoutRectangle(List<ISize> originalSizes, List<ISize> sizes, List<ILegendView> views, IRectangle containerRect, double allSpace);

        //#region constructor & public

        public _BaseLegendListView(ILegendLayerView legendLayerView, List<ILegendView> legendViews) : base(legendLayerView) {
            // Each view is given this list as its parent before any layout or rendering takes
            // place.
            this.legendViews = legendViews;
            foreach (ILegendView v in legendViews) {
                v._internalParentView(this);
            }
        }

        public IPlotAreaView _getPlotAreaView() {
            return this._getLegendLayerView()._getPlotAreaView();
        }

        /// <summary>
        /// Scrolling and scroll hit testing use only the part of this view's rectangle that also
        /// lies inside the plot area rectangle.
        /// </summary>
        protected IRectangle _getScrollRect() {
            return _RectangleUtility._intersectionOfRectangle(new IRectangle[] { this._getPlotAreaView()._getRectangle(), this._getRectangle() });
        }

        public List<ILegendView> _legendViews() {
            return this.legendViews;
        }

        protected override string _getClassName() {
            return this.className;
        }

        /// <summary>
        /// A wrapping value set in the plot-area legend option wins. If it is unset, the
        /// configuration-wide legend option is used. If neither sets it, wrapping defaults to true.
        /// </summary>
        protected bool _wrapping() {
            bool wrapping;
            switch (this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.wrapping) {
                case null:
                    switch (this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.wrapping) {
                        case null:
                            return true;
                        default:
                            wrapping = this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.wrapping.Value;
                            break;
                    }
                    break;
                default:
                    wrapping = this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.wrapping.Value;
                    break;
            }
            return wrapping;
        }

        /// <summary>
        /// Percentages are fractions of the plot area width, so 0.25 with a 400-wide plot area
        /// gives 100; pixel values are used as is. Legends with no width option are skipped. The
        /// largest width wins, and the result is null when no legend sets a width.
        /// </summary>
        public double? _groupWidth() {
            double? groupWidth = null;
            foreach (IValueOption widthOption in ArrayExtension.map<IValueOption, ILegendView>(this._legendViews(), a => a._option.width)) {
                if (widthOption == null) {
                    continue;
                }
                double? width = null;
                switch (widthOption.type) {
                    case ValueOptionType.Percentage:
                        width = widthOption.value * this._getPlotAreaView()._getRectangle().width;
                        break;
                    case ValueOptionType.Pixel:
                        width = widthOption.value;
                        break;
                }
                if (groupWidth != null) {
                    groupWidth = GrapeCity.DataVisualization.TypeScript.Math.max(new double?[] { groupWidth, width });
                } else {
                    groupWidth = width;
                }
            }
            return groupWidth;
        }

        /// <summary>
        /// Uses the same conversion as _groupWidth but keeps the smallest value, so the tightest
        /// limit wins: 300 px and 0.5 of a 400-wide plot area give 200. The result is null when no
        /// legend sets a max width.
        /// </summary>
        public double? _groupMaxWidth() {
            double? groupMaxWidth = null;
            foreach (IValueOption maxWidthOption in ArrayExtension.map<IValueOption, ILegendView>(this._legendViews(), a => a._option.maxWidth)) {
                if (maxWidthOption == null) {
                    continue;
                }
                double? maxWidth = null;
                switch (maxWidthOption.type) {
                    case ValueOptionType.Percentage:
                        maxWidth = maxWidthOption.value * this._getPlotAreaView()._getRectangle().width;
                        break;
                    case ValueOptionType.Pixel:
                        maxWidth = maxWidthOption.value;
                        break;
                }
                if (groupMaxWidth != null) {
                    groupMaxWidth = GrapeCity.DataVisualization.TypeScript.Math.min(new double?[] { groupMaxWidth, maxWidth });
                } else {
                    groupMaxWidth = maxWidth;
                }
            }
            return groupMaxWidth;
        }

        /// <summary>
        /// Converts each height option against the plot area height (0.5 of 300 gives 150) and
        /// keeps the largest value. The result is null when no legend sets a height.
        /// </summary>
        public double? _groupHeight() {
            double? groupHeight = null;
            foreach (IValueOption heightOption in ArrayExtension.map<IValueOption, ILegendView>(this._legendViews(), a => a._option.height)) {
                if (heightOption == null) {
                    continue;
                }
                double? height = null;
                switch (heightOption.type) {
                    case ValueOptionType.Percentage:
                        height = heightOption.value * this._getPlotAreaView()._getRectangle().height;
                        break;
                    case ValueOptionType.Pixel:
                        height = heightOption.value;
                        break;
                }
                if (groupHeight != null) {
                    groupHeight = GrapeCity.DataVisualization.TypeScript.Math.max(new double?[] { groupHeight, height });
                } else {
                    groupHeight = height;
                }
            }
            return groupHeight;
        }

        /// <summary>
        /// Converts each max height option against the plot area height and combines the values
        /// with Math.max, so 120 px and 0.5 of a 200-high plot area give 120. The result is null
        /// when none is set.
        /// </summary>
        public double? _groupMaxHeight() {
            double? groupMaxHeight = null;
            foreach (IValueOption maxHeightOption in ArrayExtension.map<IValueOption, ILegendView>(this._legendViews(), a => a._option.maxHeight)) {
                if (maxHeightOption == null) {
                    continue;
                }
                double? maxHeight = null;
                switch (maxHeightOption.type) {
                    case ValueOptionType.Percentage:
                        maxHeight = maxHeightOption.value * this._getPlotAreaView()._getRectangle().height;
                        break;
                    case ValueOptionType.Pixel:
                        maxHeight = maxHeightOption.value;
                        break;
                }
                if (groupMaxHeight != null) {
                    groupMaxHeight = GrapeCity.DataVisualization.TypeScript.Math.max(new double?[] { groupMaxHeight, maxHeight });
                } else {
                    groupMaxHeight = maxHeight;
                }
            }
            return groupMaxHeight;
        }

        /// <summary>
        /// Only a list holding more than one legend can scroll. The same test turns off group size
        /// fitting in _inflateLegendSize.
        /// </summary>
        protected bool _scrollable() {
            return this._legendViews().Count > 1;
        }

        /// <summary>
        /// All three conditions must hold: the base class allows scrolling, there are at least two
        /// legends, and the content size exceeds the scroll rectangle by the tolerance in width or
        /// height. For example, content 250 wide in a 240-wide scroll rectangle gives a difference
        /// of 10, so it scrolls.
        /// </summary>
        public override bool _canScroll() {
            if (!base._canScroll()) {
                return false;
            }
            if (!this._scrollable()) {
                return false;
            }
            IRectangle rect = this._getScrollRect();
            ISize l = this._getLogicSize();
            if ((l.width - rect.width) >= this.scrollTolerance) {
                return true;
            }
            return (l.height - rect.height) >= this.scrollTolerance;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
            base._layoutContent(render, rectangle, context);
            // The previous container is disposed before deciding again, so at most one exists, and
            // none is kept once the content fits.
            if (this.scrollableContainer != null) {
                this.scrollableContainer.dispose();
                this.scrollableContainer = null;
            }
            if (this._canScroll()) {
                this.scrollableContainer = new _ScrollableContainer(this);
            }
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context) {
            // Cloned so that clamping a negative width or height to zero does not change the
            // caller's rectangle.
            rectangle = rectangle.clone();//clone for safe

            if (rectangle.width < 0) {
                rectangle.width = 0;
            }
            if (rectangle.height < 0) {
                rectangle.height = 0;
            }
            List<ILegendView> vs = this._legendViews();
            // Computed once and passed both to the phase layouter and to _layoutRectangle, so both
            // see the same margin total.
            double allSpace = this._calculateAllSpace(vs, this._isVertical());
            _PhaseLayouter _l = new _PhaseLayouter(this._getVisibleSize(rectangle.size), this._isVertical(), allSpace);
            _l._layout(render, vs);
            // Index 0 holds the raw measured sizes and index 1 the fitted sizes, both in the same
            // order as vs.
            List<List<ISize>> measured = this._measureSizes(vs, render);
            List<ISize> originalSizes = ArrayExtension.get<List<ISize>>(measured, 0);
            List<ISize> sizes = ArrayExtension.get<List<ISize>>(measured, 1);
            this._layoutRectangle(originalSizes, sizes, vs, rectangle, allSpace);
            ILegendListViewLayouter _al = this._createLayouter(this._getRectangle());
            // Every rectangle starts at the origin with the fitted size. The same rectangle
            // objects pushed to the layouter below are read back after _al.layout() and handed to
            // each legend.
            List<IRectangle> rects = ArrayExtension.map<IRectangle, ISize>(sizes, s => new Rect(0d, 0d, s.width, s.height));
            double c = vs.Count;
            for (int _i = 0; _i < c; _i++) {
                _al.push(ArrayExtension.get<ILegendView>(vs, _i), ArrayExtension.get<IRectangle>(rects, _i));
            }
            _al.layout();
            for (int _i = 0; _i < c; _i++) {
                IRectangle r = ArrayExtension.get<IRectangle>(rects, _i);
                // The unfitted size is placed on the context only for this legend's layout call
                // and cleared right after, so the next legend never reads a stale value.
                context._originalLegendSize = ArrayExtension.get<ISize>(originalSizes, _i);
                ArrayExtension.get<ILegendView>(vs, _i)._layout(render, r, context);
                context._originalLegendSize = null;
            }
        }

        /// <summary>
        /// By default the whole container size is visible; the copy lets the phase layouter change
        /// it without affecting the caller's size.
        /// </summary>
        protected virtual ISize _getVisibleSize(ISize container) {
            return container.clone();
        }

        /// <summary>
        /// Vertical lists stack their legends and horizontal lists place them inline. Both work
        /// inside the list's own rectangle, not the clamped content rectangle.
        /// </summary>
        private ILegendListViewLayouter _createLayouter(IRectangle b) {
            if (this._isVertical()) {
                return new _StackLayoutResizer(b);
            }

            return new _InlineLayoutResizer(b);
        }

        /// <summary>
        /// Fits one measured size to the group options unless the list can scroll. A vertical list
        /// adjusts width and a horizontal list adjusts height. A max value takes precedence over a
        /// fixed value and only shrinks the size. With width 150 and max width 120, a measured 200
        /// becomes 120 and a measured 80 stays 80. Without a max, the fixed value replaces the
        /// measured size.
        /// </summary>
        protected virtual ISize _inflateLegendSize(ISize origin, ILegendOption option) {
            ISize _s = origin.clone();
            if (this._scrollable()) {
                return _s;
            }

            if (this._isVertical()) {
                double? width = this._groupWidth();
                double? maxWidth = this._groupMaxWidth();
                if (maxWidth != null) {
                    _s.width = System.Math.Min(_s.width, maxWidth.Value);
                } else if (width != null) {
                    _s.width = width.Value;
                }
            } else {
                double? height = this._groupHeight();
                double? maxHeight = this._groupMaxHeight();
                if (maxHeight != null) {
                    _s.height = System.Math.Min(_s.height, maxHeight.Value);
                } else if (height != null) {
                    _s.height = height.Value;
                }
            }
            return _s;
        }

        /// <summary>
        /// Measures each legend with double.MaxValue in both directions, so each one reports its
        /// natural size. The result holds the raw and fitted lists, which _layoutInnerContent reads
        /// by index.
        /// </summary>
        private List<List<ISize>> _measureSizes(List<ILegendView> a, IRender b) {
            List<ISize> _originSizes = new List<ISize>();
            List<ISize> _sizes = new List<ISize>();
            int i = 0;
            int c = a.Count;
            while (i < c) {
                ILegendView _v = ArrayExtension.get<ILegendView>(a, i);
                ISize _os = _v._measure(b, new Size(double.MaxValue, double.MaxValue))._size;
                ArrayExtension.push<ISize>(_originSizes, new ISize[] { _os });
                ISize _s = this._inflateLegendSize(_os, _v._option);
                ArrayExtension.push<ISize>(_sizes, new ISize[] { _s });
                i++;
            }

            return new List<List<ISize>>() { _originSizes, _sizes };
        }

        /// <summary>
        /// Returns the alignment slot used to pick one of the three groups in _calculateAllSpace.
        /// Vertical lists use vAlign and horizontal lists use hAlign.
        /// </summary>
        private double _getAlignIndex(ILegendView a) {
            if (this._isVertical()) {
                return _StackLayoutResizer._getResizerValue(a._option.vAlign);
            }
            return _InlineLayoutResizer._getResizerValue(a._option.hAlign);
        }

        /// <summary>
        /// Sorts the views into three alignment groups and reverses the third group. It joins the
        /// groups in order and passes their margins to the space calculator. For example, A in
        /// group 0 and B, C in group 2 give the margin order A, C, B.
        /// </summary>
        private double _calculateAllSpace(List<ILegendView> views, bool isVertical) {
            List<List<ILegendView>> groups = new List<List<ILegendView>>() { new List<ILegendView>(), new List<ILegendView>(), new List<ILegendView>() };
            foreach (ILegendView v in views) {
                ArrayExtension.push<ILegendView>(ArrayExtension.get<List<ILegendView>>(groups, this._getAlignIndex(v)), new ILegendView[] { v });
            }
            ArrayExtension.reverse<ILegendView>(ArrayExtension.get<List<ILegendView>>(groups, 2));
            List<ILegendView> ordered = new List<ILegendView>();
            foreach (List<ILegendView> group in groups) {
                ArrayExtension.push<ILegendView>(ordered, ArrayExtension.toArray<ILegendView>(group));
            }
            _LegendSpaceCalculator calculator = new _LegendSpaceCalculator(
                ArrayExtension.map<IMarginOption, ILegendView>(ordered, a => a._margin()),
                isVertical
            );
            return calculator._calculate();
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context) {
            foreach (ILegendView v in this.legendViews) {
                // Legends positioned None are neither drawn nor hit-tested.
                if (v._position() == LegendPosition.None) {
                    continue;
                }
                v._render(render, context);
            }
        }

        /// <summary>
        /// The content size is the farthest right and bottom legend edge plus that legend's margin,
        /// measured from this list's left and top. A list at left 10 with a legend whose right edge
        /// is 110 and right margin is 5 gives width 105. An empty list gives 0 by 0.
        /// </summary>
        public override ISize _getLogicSize() {
            IRectangle rect = this._getRectangle();
            List<ILegendView> vs = this._legendViews();

            if (vs.Count == 0) {
                return new Size(0, 0);
            }

            double maxBottom = double.MinValue;
            double maxRight = double.MinValue;
            double left = rect.left;
            double top = rect.top;

            foreach (ILegendView v in vs) {
                IRectangle r = v._getRectangle();
                IMarginOption m = v._margin();
                maxRight = System.Math.Max(maxRight, r.right + m.right - left);
                maxBottom = System.Math.Max(maxBottom, r.bottom + m.bottom - top);
            }
            return new Size(maxRight, maxBottom);
        }

        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {
            // Legends are tried in reverse of drawing order, so the one drawn last gets the point
            // first. The first non-null result is returned; otherwise the base class hit test
            // decides.
            List<ILegendView> _vs = ArrayExtension.reverse<ILegendView>(
                ArrayExtension.concat<ILegendView>(this.legendViews));
            foreach (ILegendView v in _vs) {
                if (v._position() == LegendPosition.None) {
                    continue;
                }
                HitTestResult r = v._hitTest(point, currentZLevel, prediction);
                if (r != null) {
                    return r;
                }
            }
            return base._hitTestContent(point, currentZLevel, prediction);
        }

        public ILegendLayerView _getLegendLayerView() {
            return this._ownerView;
        }

        public IScrollbar _createScrollbar(Orientation orientation) {
            // Returns null when the chart has no DOM manager. Otherwise the scrollbar is built
            // from the visible scroll rectangle and the content size.
            IDomElementManager domManager = _DvViewUtility._domManager(this._getPlotAreaView()._getDvView());
            if (domManager == null) {
                return null;
            }
            return _ScrollUtility._buildScrollbar(orientation, this._getScrollRect(), this._getLogicSize(), domManager);
        }

        /// <summary>
        /// A point hits only inside the intersection of the plot area and this list.
        /// </summary>
        public bool _isHitTested(double x, double y) {
            return this._getScrollRect().contains(new Point(x, y));
        }

        /// <summary>
        /// Disposes the current scroll container, if any, and then every legend view in the list.
        /// </summary>
        public void dispose() {
            if (this.scrollableContainer != null) {
                this.scrollableContainer.dispose();
                this.scrollableContainer = null;
            }
            foreach (ILegendView v in this._legendViews()) {
                v.dispose();
            }
        }
    }
}
