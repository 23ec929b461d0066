/*
 * Abstract Cartesian coordinate system view that keeps ordered lists of horizontal and vertical
 * axis views, builds one axes container per orientation on first use, and coordinates layout,
 * rendering, hit testing and scrolling across the plot list and those containers. Axis views enter
 * through _attachAxisView, which resolves a matching definition, reuses an existing view for the
 * same option, or builds a new one and records its view size and scrollbar visibility. During
 * _layoutData the bar extension's cluster groups are reset, base layout runs, axis additionals are
 * applied, scales are created, plots initialise their axes, and axis origins are cross-adjusted.
 * _layoutContent replaces the scroll container on each layout when scrolling is possible, and
 * dispose releases it.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.Chart.CSS;
    using GrapeCity.DataVisualization.Chart.Style;
    using GrapeCity.DataVisualization.Infrastructure;
    using GrapeCity.DataVisualization.Infrastructure.Interaction;
    using GrapeCity.DataVisualization.TypeScript;
    
    /// <summary>
    /// Subclasses must supply _createDefaultLayoutPolicy, which is used whenever no plugin-provided
    /// layout policy is found.
    /// </summary>
    public abstract class _CartesianCoordinateSystemView : _ScrollableCoordinateSystemView<ILayoutView, ICoordinateSystemDefinition, ICartesianPlotListView>, ICartesianCoordinateSystemView, IScrollableContainerOwner
    {
        /// <summary>
        /// Created in _layoutContent only when _canScroll is true; disposed and cleared before each
        /// relayout and in dispose, so at most one instance exists at a time.
        /// </summary>
        private IScrollableContainer _scrollableContainer;

        /// <summary>
        /// Axis views in attach order; the first entry is the major horizontal axis that _applyAxes
        /// uses to adjust the vertical axes.
        /// </summary>
        private readonly List<IAxisView> _horizontalAxisViews = new List<IAxisView>();

        private readonly List<IAxisView> _verticalAxisViews = new List<IAxisView>();

        /// <summary>
        /// Backing field for _horizontalAxesView, filled on first call and then reused.
        /// </summary>
        private _AxesView _horizontalAxesView1;

        private _AxesView _verticalAxesView1;

        public _BarExtension _barExtension { get; set; } = null;

        /// <summary>
        /// Overwritten by the scrollbarVisible option of each attached horizontal axis, so the last
        /// one attached decides; when false, _createScrollbar returns null for that orientation.
        /// </summary>
        protected bool _horizontalScrollbarVisible = true;

        protected bool _verticalScrollbarVisible = true;

        public _CartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition) :
            base(ownerView, coordinateSystemDefinition)
        {
        }

        /// <summary>
        /// The major axis is simply the first attached one; returns null when no horizontal axis
        /// has been attached yet.
        /// </summary>
        protected IAxisView _getMajorHorizontalAxisView()
        {
            if (_getHorizontalAxisViews().Count > 0)
            {
                return _getHorizontalAxisViews()[0];
            }

            return null;
        }

        protected IAxisView _getMajorVerticalAxisView()
        {
            if (_getVerticalAxisViews().Count > 0)
            {
                return _getVerticalAxisViews()[0];
            }

            return null;
        }

        /// <summary>
        /// Creates the container through the overridable _createAxesView on first access, so
        /// subclasses can supply their own axes view type.
        /// </summary>
        protected _AxesView _horizontalAxesView()
        {
            if (_horizontalAxesView1 == null)
            {
                _horizontalAxesView1 = _createAxesView(Orientation.Horizontal);
            }

            return _horizontalAxesView1;
        }

        protected _AxesView _verticalAxesView()
        {
            if (_verticalAxesView1 == null)
            {
                _verticalAxesView1 = _createAxesView(Orientation.Vertical);
            }

            return _verticalAxesView1;
        }

        /// <summary>
        /// Plugin-configured policies from the plot area options take precedence; the subclass
        /// default applies only when the builder collection returns null.
        /// </summary>
        protected ICoordinateSystemViewLayoutPolicy _getLayoutPolicy()
        {
            var policy = _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection
                ._defaultBuildInCoordinateSystemLayoutBuilderCollection()
                ._coordinateSystemLayoutPolicy(this,
                _definition._plotAreaOption.plugins, _definition._pluginCollection);

            if (policy == null)
            {
                return _createDefaultLayoutPolicy();
            }

            return policy;
        }

        protected abstract ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy();

        protected override ICartesianPlotListView _createPlotListView()
        {
            return new _CartesianPlotListView(this);
        }

        public virtual void _renderCartesianSystem(IRender render, IRenderContext context)
        {
        }

        /// <summary>
        /// During a label-only pass the plot list's Cartesian system drawing is skipped; axes are
        /// still rendered, and the base children follow them in that order.
        /// </summary>
        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            if (!context._renderLabel)
            {
                _plotListView._renderCartesianSystem(render, context);
            }

            _renderAxesViews(render, context);
            base._renderChildren(render, context);
        }

        protected void _renderAxesViews(IRender render, IRenderContext context)
        {
            _horizontalAxesView()._render(render, context);
            _verticalAxesView()._render(render, context);
        }

        protected void _applyBackgroundStyle(IRender render)
        {
            // Fills the background from the plot area's style fill option.
            _OptionUtility._applyFillOption(render, _definition._plotAreaOption.style.fill);
        }

        protected void _applyInnerBorderStyle(IRender render)
        {
            var plotAreaStyle = _definition._plotAreaOption.style;
            // A default stroke colour is set first so that the plot area's inner line style,
            // applied next, can override it.
            _StyleUtility._applyStroke(render, _CssColor._defaultStyleColor());
            _OptionUtility._applyInnerLineStyleFromPlotAreaStyleOption(render, plotAreaStyle);
        }

        protected virtual IAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            // The builder is obtained via queryInterface; when the definition does not expose an
            // IAxisViewBuilder no axis view can be built and null is returned.
            var axisBuilder = axisDefinition.queryInterface("IAxisViewBuilder") as IAxisViewBuilder;
            if (axisBuilder != null)
            {
                return axisBuilder.buildAxisView(coordinateSystemView, axisDefinition);
            }

            return null;
        }

        protected virtual _AxesView _createAxesView(Orientation axisOrientation)
        {
            return new _AxesView(this, axisOrientation);
        }

        /// <summary>
        /// Order matters: additionals are applied before scales are created, scales must exist
        /// before plots initialise their axes, and _applyAxes skips any axis whose scale model has
        /// no scale.
        /// </summary>
        public override void _layoutData()
        {
            var barExtension = _BarExtension._barExtension(this);

            // The bar extension may be absent, in which case the reset is skipped.
            barExtension?._resetClusterGroups();

            base._layoutData();

            // Each horizontal axis view receives the whole horizontal list as context, so
            // additionals can take sibling axes into account.
            _getHorizontalAxisViews().ForEach(a => _BuildInAxisAddtionalCollection._buildInAxisAddtionals()
                ._applyAxisViewAddtional(a, _getHorizontalAxisViews(), _definition._dvConfigOption.plugins, _definition._pluginCollection));

            _getVerticalAxisViews().ForEach(a => _BuildInAxisAddtionalCollection._buildInAxisAddtionals()
                ._applyAxisViewAddtional(a, _getVerticalAxisViews(), _definition._dvConfigOption.plugins, _definition._pluginCollection));

            _getHorizontalAxisViews().ForEach(a => a._createAxisScale());

            _getVerticalAxisViews().ForEach(a => a._createAxisScale());

            foreach (var plotView in _getPlotViews())
            {
                ((plotView as ICartesianPlotView)._initAxis());
            }

            _applyAxes();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);

            // The previous container is disposed before a new one may be created, so a layout that
            // no longer scrolls leaves no stale container behind.
            if (_scrollableContainer != null)
            {
                _scrollableContainer.dispose();
                _scrollableContainer = null;
            }

            if (_canScroll())
            {
                _scrollableContainer = new _ScrollableContainer(this);
            }
        }

        /// <summary>
        /// Returns the single view for an axis option and plot, creating and registering it on
        /// first request; a null view from _createAxisView is returned without being registered.
        /// </summary>
        public IAxisView _attachAxisView(GrapeCity.DataVisualization.Options.IAxisOption axisOption, IPlotDefinition plotDefinition, bool? isForwardDirection = null)
        {
            var axisDefintion = _findAxisDefintion(_getDefinition()._axisDefinitions, plotDefinition, axisOption);
            // A missing definition is treated as an error rather than returning null.
            if (axisDefintion == null)
            {
                throw new RuntimeError(ErrorCode.UnexpectedNullValue);
            }

            var attachedAxisViews = _getAttachedAxisViews(axisDefintion, isForwardDirection);
            // Reuses the first existing view for the same option in that orientation, so repeated
            // attachment from several plots shares one view.
            if (attachedAxisViews.Count > 0)
            {
                return ArrayExtension.get(attachedAxisViews, 0);
            }

            IAxisView axisView = _createAxisView(this, axisDefintion);
            if (axisView != null)
            {
                if (axisView._getDefinition()._orientation == Orientation.Horizontal)
                {
                    ArrayExtension.push(_getHorizontalAxisViews(), new IAxisView[] { axisView });
                    // viewSize only overwrites the stored size when set, while scrollbarVisible
                    // always overwrites, so later attached axes of the same orientation override
                    // earlier ones.
                    if (axisDefintion._option.viewSize.HasValue)
                    {
                        _horizontalViewSize = (double)axisDefintion._option.viewSize.Value;
                    }

                    _horizontalScrollbarVisible = axisDefintion._option.scrollbarVisible;
                }
                else if (axisView._getDefinition()._orientation == Orientation.Vertical)
                {
                    ArrayExtension.push(_getVerticalAxisViews(), new IAxisView[] { axisView });
                    if (axisDefintion._option.viewSize.HasValue)
                    {
                        _verticalViewSize = (double)axisDefintion._option.viewSize.Value;
                    }

                    _verticalScrollbarVisible = axisDefintion._option.scrollbarVisible;
                }
            }

            return axisView;
        }

        protected IAxisDefinition _findAxisDefintion(List<IAxisDefinition> axisDefinitions, IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IAxisOption axisOption)
        {
            var swapAxes = plotDefinition._plotConfigOption.swapAxes;
            var plotName = plotDefinition._plotOption.name;
            // The expected orientation follows the axis type and swapAxes: an X axis is horizontal
            // when swapAxes is false and vertical when it is true; a Y axis is the reverse.
            var orientation = !swapAxes ? axisOption.type == AxisType.X ? Orientation.Horizontal : Orientation.Vertical :
                axisOption.type == AxisType.X ? Orientation.Vertical : Orientation.Horizontal;
            // Candidates are narrowed to definitions built from this exact option object
            // (reference equality).
            axisDefinitions = ArrayExtension.filter(axisDefinitions, a => a._option == axisOption);

            if (axisDefinitions.Count == 0)
            {
                return null;
            }

            // A single candidate is accepted if its plots list names this plot or if its
            // orientation matches the expected one; otherwise null.
            if (axisDefinitions.Count == 1)
            {
                var axisDefinition = ArrayExtension.get(axisDefinitions, 0);
                if (ArrayExtension.indexOf(axisDefinition._option.plots, plotName) >= 0)
                {
                    return axisDefinition;
                }
                else if (axisDefinition._orientation == orientation)
                {
                    return axisDefinition;
                }

                return null;
            }

            // With several candidates, the one whose orientation matches the expected orientation
            // is chosen via _Util.find.
            return _Util.find(axisDefinitions, a => a._orientation == orientation);
        }

        /// <summary>
        /// Looks only in the list for the definition's orientation and matches on the option
        /// object; returns an empty list for any other orientation.
        /// </summary>
        protected virtual List<IAxisView> _getAttachedAxisViews(IAxisDefinition axisDefinition, bool? isForwardDirection)
        {
            var axisViews = new List<IAxisView>();
            if (axisDefinition._orientation == Orientation.Horizontal)
            {
                axisViews = ArrayExtension.filter(_getHorizontalAxisViews(),
                    a => a._getDefinition()._option == axisDefinition._option);
            }
            else if (axisDefinition._orientation == Orientation.Vertical)
            {
                axisViews = ArrayExtension.filter(_getVerticalAxisViews(),
                    a => a._getDefinition()._option == axisDefinition._option);
            }

            return axisViews;
        }

        /// <summary>
        /// Each horizontal axis with a scale adjusts its origin against the major vertical axis,
        /// and that vertical axis's scale domain is then adjusted with the horizontal axis's origin
        /// value; the vertical axes are handled the same way against the major horizontal axis.
        /// </summary>
        protected void _applyAxes()
        {
            var axisViewX = _getMajorHorizontalAxisView();
            var axisViewY = _getMajorVerticalAxisView();
            foreach (var axisView in _getHorizontalAxisViews())
            {
                if (!axisView._scaleModel._hasScale())
                {
                    continue;
                }

                if (axisViewY != null)
                {
                    axisView._adjustOrigin(axisViewY._getDefinition()._option, axisViewY);
                    axisViewY._scaleModel._adjustScaleDomain(axisViewY._getDefinition()._option, new List<double?>() { axisView._getDefinition()._option.origin });
                }
            }

            foreach (var axisView in _getVerticalAxisViews())
            {
                if (!axisView._scaleModel._hasScale())
                {
                    continue;
                }

                if (axisViewX != null)
                {
                    axisView._adjustOrigin(axisViewX._getDefinition()._option, axisViewX);
                    axisViewX._scaleModel._adjustScaleDomain(axisViewX._getDefinition()._option, new List<double?>() { axisView._getDefinition()._option.origin });
                }
            }
        }

        /// <summary>
        /// Scrolling requires the plot list to allow it first; then either orientation's axes
        /// container being scrollable is enough.
        /// </summary>
        public bool _canScroll()
        {
            if (!_plotListView._canScroll())
            {
                return false;
            }

            var horizontalAxesView = _horizontalAxesView();
            var verticalAxesView = _verticalAxesView();
            if (horizontalAxesView._canScroll())
            {
                return true;
            }

            if (verticalAxesView._canScroll())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// By default the scroll area is the plot list rectangle; subclasses can widen it, which
        /// _createScrollbar accounts for.
        /// </summary>
        protected virtual IRectangle _scrollRect()
        {
            return _plotListView._getRectangle();
        }

        /// <summary>
        /// Only answers at this view's own z level; tries the base children first, then the
        /// vertical axes, then the horizontal axes, returning the first non-null hit.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult r = null;
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            r = base._hitTest(point, currentZLevel, prediction);
            if (r != null)
            {
                return r;
            }

            r = _verticalAxesView()._hitTest(point, currentZLevel, prediction);
            if (r != null)
            {
                return r;
            }

            r = _horizontalAxesView()._hitTest(point, currentZLevel, prediction);
            if (r == null)
            {
                return null;
            }

            return r;
        }

        public List<IAxisView> _getHorizontalAxisViews()
        {
            return this._horizontalAxisViews;
        }

        public List<IAxisView> _getVerticalAxisViews()
        {
            return this._verticalAxisViews;
        }

        public GrapeCity.DataVisualization.Options.ISizeOption _innerMinSize()
        {
            return _definition._plotAreaOption.innerMinSize;
        }

        public bool _horizontalCanScroll()
        {
            return _horizontalAxesView()._canScroll();
        }

        public bool _verticalCanScroll()
        {
            return _verticalAxesView()._canScroll();
        }

        /// <summary>
        /// The base view is disposed first, then the scroll container is released and cleared so a
        /// later dispose does not release it twice.
        /// </summary>
        public override void dispose()
        {
            base.dispose();

            if (_scrollableContainer != null)
            {
                _scrollableContainer.dispose();
                _scrollableContainer = null;
            }
        }

        /// <summary>
        /// Returns null when the scrollbar is hidden for this orientation or no DOM manager is
        /// available for the owning view.
        /// </summary>
        public IScrollbar _createScrollbar(Orientation orientation)
        {
            IDomElementManager domManager = null;
            IRectangle sr = null, cr, r = null;

            if (orientation == Orientation.Horizontal && !_horizontalScrollbarVisible)
            {
                return null;
            }

            if (orientation == Orientation.Vertical && !_verticalScrollbarVisible)
            {
                return null;
            }

            domManager = _DvViewUtility._domManager(_getLayoutView()._getPlotAreaView()._getDvView());
            if (domManager == null)
            {
                return null;
            }

            sr = _scrollRect();
            cr = _plotListView._getRectangle();
            r = null;

            // The horizontal bar is shortened by how far the scroll rect extends past the plot
            // rect on the right; for example, scroll right 500 and plot right 480 give w = 20. If
            // the plot rect reaches further, Max clamps w to 0. With the default _scrollRect both
            // rectangles are equal, so w is 0.
            if (orientation == Orientation.Horizontal)
            {
                var w = System.Math.Max(0d, sr.right - cr.right);
                r = new Rect(sr.left, sr.top,
                    sr.width - w, sr.height);
            }
            else
            {
                // The vertical bar is likewise shortened by the amount the scroll rect extends
                // below the plot rect, clamped at 0.
                var h = System.Math.Max(0d, sr.bottom - cr.bottom);
                r = new Rect(sr.left, sr.top,
                    sr.width, sr.height - h);
            }

            // The plot list's logic size is passed along with the computed rectangle, so the
            // scrollbar is built against the plot list's full content size.
            return _ScrollUtility._buildScrollbar(orientation, r,
                _plotListView._getLogicSize(), domManager);
        }

        /// <summary>
        /// The same offsets go to the plot list and both axes containers so data and axes stay
        /// aligned while scrolling.
        /// </summary>
        public virtual void _scrollTo(double x, double y)
        {
            _plotListView._scrollTo(x, y);
            _horizontalAxesView()._scrollTo(x, y);
            _verticalAxesView()._scrollTo(x, y);
        }

        public bool _isHitTested(double x, double y)
        {
            // A point counts as hit when it falls inside the current scroll rectangle, which may
            // be larger than the plot list rectangle in subclasses.
            return _scrollRect().contains(new Point(x, y));
        }
    }
}
