/*
 * Base view for Cartesian plot areas. It tracks horizontal and vertical axis views, two lazily
 * created axes views and an optional scroll container. _attachAxisView resolves an axis definition
 * for a plot and registers at most one view per axis option. _layoutData then applies axis
 * additions, builds scales, initializes plot axes and cross-adjusts origins through _applyAxes.
 * _layoutContent rebuilds the scroll container when scrolling is possible. Rendering, hit testing
 * and scrolling fan out to the plot list view and both axes views.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianCoordinateSystemView : _ScrollableCoordinateSystemView<ILayoutView, ICoordinateSystemDefinition, ICartesianPlotListView>, ICartesianCoordinateSystemView, IScrollableContainerOwner
    {
        /// <summary>
        /// Replaced on each layout and released in dispose, so at most one container is held at a
        /// time.
        /// </summary>
        private IScrollableContainer _scrollableContainer;
        public _BarExtension _barExtension { get; set; }

        /// <summary>
        /// Filled only by _attachAxisView; the first entry in each list is the major axis for that
        /// orientation.
        /// </summary>
        private readonly List<IAxisView> _horizontalAxisViews;
        private readonly List<IAxisView> _verticalAxisViews;
        private _AxesView _horizontalAxes;
        private _AxesView _verticalAxes;
        /// <summary>
        /// Taken from the scrollbarVisible option of the most recently attached axis of that
        /// orientation; _createScrollbar returns null while it is false.
        /// </summary>
        protected bool _horizontalScrollbarVisible;
        protected bool _verticalScrollbarVisible;

        /// <summary>
        /// The major axis is the first horizontal view attached, or null when none has been
        /// attached yet.
        /// </summary>
        protected IAxisView _getMajorHorizontalAxisView()
        {
            var axisViews = _getHorizontalAxisViews();
            if (axisViews.Count > 0)
            {
                return axisViews[0];
            }

            return null;
        }

        protected IAxisView _getMajorVerticalAxisView()
        {
            var axisViews = _getVerticalAxisViews();
            if (axisViews.Count > 0)
            {
                return axisViews[0];
            }

            return null;
        }

        /// <summary>
        /// Created on first use, so _canScroll, hit testing and rendering all share the same
        /// instance.
        /// </summary>
        protected _AxesView _horizontalAxesView()
        {
            if (_horizontalAxes == null)
            {
                _horizontalAxes = _createAxesView(Orientation.Horizontal);

            }
            return _horizontalAxes;
        }

        protected _AxesView _verticalAxesView()
        {
            if (_verticalAxes == null)
            {
                _verticalAxes = _createAxesView(Orientation.Vertical);
            }
            return _verticalAxes;
        }

        /// <summary>
        /// The built-in builder collection is asked first, using the plot-area plugins; the
        /// subclass default is used only when it yields null.
        /// </summary>
        protected ICoordinateSystemViewLayoutPolicy _getLayoutPolicy()
        {
            var layoutPolicy = _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection._defaultBuildInCoordinateSystemLayoutBuilderCollection()._coordinateSystemLayoutPolicy(this, _definition._plotAreaOption.plugins, _definition._pluginCollection);
            if(layoutPolicy == null)
            {
                return _createDefaultLayoutPolicy();
            }
            return layoutPolicy;
        }

        protected abstract ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy();

        /// <summary>
        /// Both scrollbars start visible until an attached axis option says otherwise.
        /// </summary>
        public _CartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
            _barExtension = null;
            _horizontalAxisViews = new List<IAxisView>();
            _verticalAxisViews = new List<IAxisView>();
            _horizontalScrollbarVisible = true;
            _verticalScrollbarVisible = true;
        }

        protected override ICartesianPlotListView _createPlotListView()
        {
            return new _CartesianPlotListView(this);
        }

        public virtual void _renderCartesianSystem(IRender render, IRenderContext context)
        {

        }

        /// <summary>
        /// During a label pass the plot list's Cartesian system is skipped, but axes and base
        /// children are still rendered. Axes are drawn after the plot list and before the base
        /// children.
        /// </summary>
        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            if(!context._renderLabel)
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
            _OptionUtility._applyFillOption(render, _definition._plotAreaOption.style.fill);
        }

        /// <summary>
        /// Sets a default stroke color before the plot area style's inner line settings are
        /// applied.
        /// </summary>
        protected void _applyInnerBorderStyle(IRender render)
        {
            var style = _definition._plotAreaOption.style;
            _StyleUtility._applyStroke(render, _CssColor._defaultStyleColor());
            _OptionUtility._applyInnerLineStyleFromPlotAreaStyleOption(render, style);
        }


        /// <summary>
        /// Returns null when the definition offers no IAxisViewBuilder, and _attachAxisView then
        /// returns that null without registering anything.
        /// </summary>
        protected virtual IAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            var axisViewBuilder = axisDefinition.queryInterface("IAxisViewBuilder") as IAxisViewBuilder;
            if (axisViewBuilder != null)
            {
                return axisViewBuilder.buildAxisView(coordinateSystemView, axisDefinition);
            }
            return null;
        }

        protected virtual _AxesView _createAxesView(Orientation axisOrientation) {
            return new _AxesView(this, axisOrientation);
        }

        /// <summary>
        /// The order here matters. Additions go to every horizontal view, then every vertical view.
        /// Scales are created only after that, and each plot then initializes its axes. _applyAxes
        /// runs last, because it checks _hasScale on each view.
        /// </summary>
        public override void _layoutData()
        {
            // Bar cluster groups are reset before the base layout runs, so clustering starts fresh
            // on each layout.
            var barExtension = _BarExtension._barExtension(this);
            if (barExtension != null)
            {
                barExtension._resetClusterGroups();
            }

            base._layoutData();
            _getHorizontalAxisViews().forEach(_ => { _applyAxisDefinitionToView(_); });
            _getVerticalAxisViews().forEach(_ => { _applyAxisDefinitionToYView(_); });
            _getHorizontalAxisViews().forEach(_ => { _._createAxisScale(); });
            _getVerticalAxisViews().forEach(_ => { _._createAxisScale(); });


            var plotViews = _getPlotViews();
            for (var index = 0; index < plotViews.Length; index++)
            {
                (plotViews[index] as ICartesianPlotView)._initAxis();
            }

            _applyAxes();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Any previous container is disposed before a new one may be created, so no stale
            // container survives a layout that can no longer scroll.
            base._layoutContent(render, rectangle, context);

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
        /// An existing view with the same axis option is reused rather than duplicated.
        /// isForwardDirection is only passed through to _getAttachedAxisViews, which ignores it
        /// here but may use it in an override.
        /// </summary>
        public IAxisView _attachAxisView(IAxisOption axisOption, IPlotDefinition plotDefinition, bool? isForwardDirection = null)
        {
            IAxisView axisView = null;
            IAxisDefinition axisDefinition = null;

            axisDefinition = _findAxisDefintion(_getDefinition()._axisDefinitions, plotDefinition,axisOption);
            if (axisDefinition == null)
            {
                // A plot that refers to an axis option with no matching definition is treated as
                // an error rather than skipped.
                throw new RuntimeError(ErrorCode.UnexpectedNullValue);
            }

            var axisViews = _getAttachedAxisViews(axisDefinition, isForwardDirection);
            if (axisViews.Count > 0)
            {
                return axisViews[0];
            }

            axisView = _createAxisView(this, axisDefinition);
            if (axisView == null)
            {
                return axisView;
            }

            if (axisView._getDefinition()._orientation == Orientation.Horizontal)
            {
                _getHorizontalAxisViews().push(axisView);
                // A set viewSize overrides the scrollable view size for that orientation. If
                // several axes of one orientation set it, the last one attached wins.
                var viewSize = axisDefinition._option.viewSize;
                if (viewSize.HasValue)
                {
                    _horizontalViewSize = viewSize.Value;
                }
                _horizontalScrollbarVisible = axisDefinition._option.scrollbarVisible;
            }
            else if (axisView._getDefinition()._orientation == Orientation.Vertical)
            {
                _getVerticalAxisViews().push(axisView);
                var viewSize = axisDefinition._option.viewSize;
                if (viewSize.HasValue)
                {
                    _verticalViewSize = viewSize.Value;
                }
                _verticalScrollbarVisible = axisDefinition._option.scrollbarVisible;
            }

            return axisView;
        }



        /// <summary>
        /// Options are matched by reference, not by value. The target orientation flips with
        /// swapAxes: an X axis maps to Vertical when axes are swapped and to Horizontal otherwise.
        /// </summary>
        protected IAxisDefinition _findAxisDefintion(List<IAxisDefinition> axisDefinitions, IPlotDefinition plotDefinition, IAxisOption axisOption)
        {
            var swapAxes = plotDefinition._plotConfigOption.swapAxes;
            var plotName = plotDefinition._plotOption.name;
            var isXAxis = axisOption.type == AxisType.X;
            var axisOrientation = swapAxes
                ? (isXAxis ? Orientation.Vertical : Orientation.Horizontal)
                : (isXAxis ? Orientation.Horizontal : Orientation.Vertical);

            axisDefinitions = axisDefinitions.filter(_ => _._option == axisOption);

            if (axisDefinitions.Count == 0)
            {
                return null;
            }

            // With one match, a definition whose plots list names this plot is accepted whatever
            // its orientation. Otherwise it must have the computed orientation. For example, with
            // swapAxes true, an X option not listing the plot is rejected if its definition is
            // Horizontal.
            if (axisDefinitions.Count == 1)
            {
                var axisDefinition = axisDefinitions[0];
                if (axisDefinition._option.plots.indexOf(plotName) >= 0)
                {
                    return axisDefinition;
                }
                if (axisDefinition._orientation != axisOrientation)
                {
                    return null;
                }
                return axisDefinition;
            }

            // With several matches, orientation alone decides among them, and the plot's name is
            // not consulted.
            return _Util.find(axisDefinitions, _ => _._orientation == axisOrientation);
        }

        /// <summary>
        /// Only views in the list for the definition's own orientation are searched. The result is
        /// empty when the orientation is neither Horizontal nor Vertical.
        /// </summary>
        protected virtual List<IAxisView> _getAttachedAxisViews(IAxisDefinition axisDefinition, bool? isForwardDirection)
        {
            var axisOrientation = axisDefinition._orientation;

            var axisViews = new List<IAxisView>();

            if (axisOrientation == Orientation.Horizontal)
            {
                axisViews = _getHorizontalAxisViews().filter(_ => _._getDefinition()._option == axisDefinition._option);
            }
            else if (axisDefinition._orientation == Orientation.Vertical)
            {
                axisViews = _getVerticalAxisViews().filter(_ => _._getDefinition()._option == axisDefinition._option);
            }

            return axisViews;
        }

        /// <summary>
        /// Each axis that has a scale adjusts its origin against the major axis of the other
        /// orientation. That major axis then receives the axis's origin value in
        /// _adjustScaleDomain. Nothing is done when no major axis of the other orientation exists.
        /// </summary>
        protected void _applyAxes()
        {
            var horizontalMajorAxisView = _getMajorHorizontalAxisView();
            var verticalMajorAxisView = _getMajorVerticalAxisView();
            foreach(var axisView in _getHorizontalAxisViews())
            {
                if(axisView._scaleModel._hasScale() && verticalMajorAxisView != null)
                {
                    axisView._adjustOrigin(verticalMajorAxisView._getDefinition()._option, verticalMajorAxisView);
                    verticalMajorAxisView._scaleModel._adjustScaleDomain(verticalMajorAxisView._getDefinition()._option, new List<double?>() { axisView._getDefinition()._option.origin });
                }
            }

            foreach (var axisView in _getVerticalAxisViews())
            {
                if (axisView._scaleModel._hasScale() && horizontalMajorAxisView != null)
                {
                    axisView._adjustOrigin(horizontalMajorAxisView._getDefinition()._option, horizontalMajorAxisView);
                    horizontalMajorAxisView._scaleModel._adjustScaleDomain(horizontalMajorAxisView._getDefinition()._option, new List<double?>() { axisView._getDefinition()._option.origin });
                }
            }
        }

        /// <summary>
        /// Scrolling needs both a scrollable plot list and at least one scrollable axes view.
        /// Calling this creates both axes views if they do not exist yet.
        /// </summary>
        public bool _canScroll()
        {
            if (!_plotListView._canScroll())
            {
                return false;
            }

            var axisViews = new List<_AxesView>();
            axisViews.push(_horizontalAxesView());
            axisViews.push(_verticalAxesView());

            foreach (var v in axisViews)
            {
                if (v._canScroll())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Defaults to the plot list rectangle. _createScrollbar and _isHitTested both measure
        /// against it, so an override changes both.
        /// </summary>
        protected virtual IRectangle _scrollRect()
        {
            return _plotListView._getRectangle();
        }

        /// <summary>
        /// Only views on the current z-level take part. The base children are tested first, then
        /// the vertical axes, then the horizontal axes, and the first non-null hit wins.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult result = null;

            if (_zLevel != currentZLevel)
            {
                return null;
            }

            result = base._hitTest(point, currentZLevel, prediction);
            if (result != null)
            {
                return result;
            }

            result = _verticalAxesView()._hitTest(point, currentZLevel, prediction);
            if (result != null)
            {
                return result;
            }

            result = _horizontalAxesView()._hitTest(point, currentZLevel, prediction);
            if (result != null)
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// The live list is returned, and _attachAxisView pushes into it, so callers see later
        /// additions.
        /// </summary>
        public List<IAxisView> _getHorizontalAxisViews()
        {
            return _horizontalAxisViews;
        }

        public List<IAxisView> _getVerticalAxisViews()
        {
            return _verticalAxisViews;
        }

        public ISizeOption _innerMinSize()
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

        public override void dispose()
        {
            // The base view is disposed first; the scroll container is released afterward and
            // cleared so a second dispose does nothing more.
            base.dispose();
            if (_scrollableContainer != null)
            {
                _scrollableContainer.dispose();
                _scrollableContainer = null;
            }
        }

        /// <summary>
        /// Returns null when the scrollbar for that orientation is turned off or when no DOM
        /// element manager is available.
        /// </summary>
        public IScrollbar _createScrollbar(Orientation orientation)
        {
            if (orientation == Orientation.Horizontal && _horizontalScrollbarVisible == false)
            {
                return null;
            }
            if (orientation == Orientation.Vertical && _verticalScrollbarVisible == false)
            {
                return null;
            }
            IDomElementManager domManager = _DvViewUtility._domManager(_getLayoutView()._getPlotAreaView()._getDvView());
            if (domManager == null)
            {
                return null;
            }
            var rect = _scrollRect();
            var plotListRect = _plotListView._getRectangle();
            IRectangle scrollbarRect = null;
            if (orientation == Orientation.Horizontal)
            {
                // This trims the scrollbar so it ends at the plot list's right edge. For example,
                // if the scroll rect's right is 500 and the plot list's right is 480, the width
                // shrinks by 20. When the scroll rect ends inside the plot list, Max clamps the
                // offset to 0.
                double offsetWidth = GrapeCity.DataVisualization.TypeScript.Math.Max(0, rect.right - plotListRect.right);
                scrollbarRect = new Rect(rect.left, rect.top, rect.width - offsetWidth, rect.height);
            }
            else
            {
                // This does the same vertically, so the scrollbar's bottom never passes the plot
                // list's bottom.
                double offsetHeight = GrapeCity.DataVisualization.TypeScript.Math.Max(0, rect.bottom - plotListRect.bottom);
                scrollbarRect = new Rect(rect.left, rect.top, rect.width, rect.height - offsetHeight);
            }
            // The plot list's logical size is passed as the scrollable content extent.
            return _ScrollUtility._buildScrollbar(orientation, scrollbarRect, _plotListView._getLogicSize(), domManager);
        }

        /// <summary>
        /// The same offsets go to the plot list and both axes views, so the axis labels move in
        /// step with the plotted content.
        /// </summary>
        public virtual void _scrollTo(double x, double y)
        {
            _plotListView._scrollTo(x, y);
            _horizontalAxesView()._scrollTo(x, y);
            _verticalAxesView()._scrollTo(x, y);
        }

        public bool _isHitTested(double x, double y)
        {
            var scrollRect = _scrollRect();
            return scrollRect.contains(new Point(x, y));
        }

        /// <summary>
        /// Horizontal views receive the horizontal list as their siblings. These additions use the
        /// dv-config plugins, not the plot-area plugins used by _getLayoutPolicy.
        /// </summary>
        void _applyAxisDefinitionToView(IAxisView a)
        {
            _BuildInAxisAddtionalCollection._buildInAxisAddtionals()._applyAxisViewAddtional(a, _getHorizontalAxisViews(), _definition._dvConfigOption.plugins, _definition._pluginCollection);
        }

        /// <summary>
        /// Identical to the horizontal variant except that vertical views receive the vertical
        /// list.
        /// </summary>
        void _applyAxisDefinitionToYView(IAxisView a)
        {
            _BuildInAxisAddtionalCollection._buildInAxisAddtionals()._applyAxisViewAddtional(a, _getVerticalAxisViews(), _definition._dvConfigOption.plugins, _definition._pluginCollection);
        }
    }
}
