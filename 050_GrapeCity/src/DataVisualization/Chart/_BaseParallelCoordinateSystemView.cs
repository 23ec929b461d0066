/*
 * Manages a scrollable parallel-coordinate area whose value axes are kept in one ordered list.
 * During data layout the list is cleared and base._layoutData runs. Then each remaining axis
 * builds its scale, and a _ParallelAxesView is created over the axes for axis layout, rendering,
 * hit testing and scrolling. Content layout lays out the coordinate system, divided by the view
 * sizes when scrolling is possible, and rebuilds the scroll container. Drawing puts the background
 * in a reference group whose offsets _scrollTo later moves. _layoutData must run before content
 * layout and rendering, which use the axes view it creates.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseParallelCoordinateSystemView<TAxisView> 
        : _ScrollableCoordinateSystemView<ILayoutView, IParallelCoordinateSystemDefinition, IPlotListView>, 
        IParallelCoordinateSystemView, IScrollableContainerOwner
        where TAxisView:IParallelAxisView
    {
        #region fields
        /// <summary>
        /// Scroll container, rebuilt on each full content layout when scrolling is possible; the
        /// old one is disposed on relayout and in dispose.
        /// </summary>
        private IScrollableContainer _container_;
        /// <summary>
        /// Axes view over _valueAxisViews, created by _initScroll at the end of _layoutData; null
        /// before the first data layout.
        /// </summary>
        private IScrollableView _scrollableView_;
        /// <summary>
        /// Plot logic rectangle from the layout policy; while null, drawing is skipped and content
        /// layout stops early.
        /// </summary>
        private IRectangle _contentRect_;
        /// <summary>
        /// Group that holds the background in scroll mode; set to null when drawing without
        /// scrolling.
        /// </summary>
        private IReferenceGroupRenderEngineElement _referenceGroup_;

        /// <summary>
        /// Scroll offsets for the reference group; reset to 0 on every content layout and set by
        /// _scrollTo.
        /// </summary>
        private double _referenceGroupX_;
        private double _referenceGroupY_;

        /// <summary>
        /// Value axes in insertion order by category slot; after each insert, the new axis and
        /// every axis after it get their category index set to their list position.
        /// </summary>
        protected readonly List<TAxisView> _valueAxisViews;
        /// <summary>
        /// These flags let a derived class hide a scrollbar even when its view size allows
        /// scrolling.
        /// </summary>
        protected bool _horizontalScrollbarVisible;
        protected bool _verticalScrollbarVisible;
        #endregion

        #region constructowr
        public _BaseParallelCoordinateSystemView(ILayoutView ownerView, IParallelCoordinateSystemDefinition coordinateSystemDefinition)
            : base(ownerView, coordinateSystemDefinition)
        {
            this._valueAxisViews = new List<TAxisView>();

            //滚动相关
            this._container_ = null;
            this._scrollableView_ = null;

            this._contentRect_ = null;
            this._referenceGroup_ = null;

            this._referenceGroupX_ = 0;
            this._referenceGroupY_ = 0;

            this._horizontalScrollbarVisible = true;
            this._verticalScrollbarVisible = true;
        }
        #endregion

        #region data
        protected abstract ICoordinateSystemViewLayoutPolicy _getLayoutPolicy();
        protected abstract TAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition);
        #endregion

        #region scroll

        /// <summary>
        /// Virtual so derived views can extend scroll setup; this version only builds the axes view
        /// from the current axis list.
        /// </summary>
        protected virtual void _initScroll()
        {
            this._scrollableView_ = this._createAxesView(this._valueAxisViews);
        }

        /// <summary>
        /// A view size of 1 means no scrolling in that direction; any other value in either
        /// direction turns on scroll mode. For example, horizontal 2 with vertical 1 scrolls.
        /// </summary>
        protected bool _canScroll()
        {
            return this._horizontalViewSize != 1 || this._verticalViewSize != 1;
        } 

        #endregion

        /// <summary>
        /// Casts each axis to the interface the axes view takes; the new view then sets axis
        /// priorities and palette colors.
        /// </summary>
        private protected _ParallelAxesView _createAxesView(List<TAxisView> axisViews)
        {
            var filtedAxisViews = axisViews.map(a => (IParallelAxisView)a);
            return new _ParallelAxesView(this, filtedAxisViews);
        }

        /// <summary>
        /// Resolves which existing definition serves axisOption for this plot. The option's X/Y
        /// type maps to an orientation, which is flipped when the plot swaps axes. A single match
        /// is returned if the option lists the plot by name or the orientation agrees. With several
        /// matches, the first with the wanted orientation wins. A null option, no match or an
        /// orientation mismatch give null.
        /// </summary>
        protected IAxisDefinition _findAxisDefintion(List<IAxisDefinition> axisDefinitions, IPlotDefinition plotDefinition, IAxisOption axisOption)
        {
            if (axisOption == null)
            {
                return null;
            }

            var swapAxes = plotDefinition._plotConfigOption.swapAxes;
            var name = plotDefinition._plotOption.name;

            Orientation orientation;
            if (!swapAxes)
            {
                // Unswapped, an X option is horizontal and any other type vertical, so a Y option
                // yields Vertical.
                orientation = axisOption.type == AxisType.X ? Orientation.Horizontal : Orientation.Vertical;
            }
            else
            {
                orientation = axisOption.type == AxisType.X ? Orientation.Vertical : Orientation.Horizontal;
            }

            // Reference comparison: a definition built from another, equal option object does not
            // match.
            axisDefinitions = axisDefinitions.filter(o => o._option == axisOption);

            if (axisDefinitions.Count == 0)
            {
                return null;
            }

            if (axisDefinitions.Count == 1)
            {
                var axisDefinition = axisDefinitions.get(0);
                // A plot listed by name on the option takes this axis whatever its orientation.
                if (axisDefinition._option.plots.indexOf(name) >= 0)
                {
                    return axisDefinition;
                }

                if (axisDefinition._orientation != orientation)
                {
                    return null;
                }

                return axisDefinition;
            }

            return _Util.find(axisDefinitions, o => o._orientation == orientation);
        }

        /// <summary>
        /// Looks for an existing axis view whose definition has the same orientation and the same
        /// option object. It returns null for the shared parallel axis option and for options with
        /// no plots, so _attachAxisView creates a new view for those.
        /// </summary>
        protected TAxisView _getAttachedAxisView(IAxisDefinition axisDefinition, IParallelCategoryValueModel categoryValue)
        {
            var axisOption = axisDefinition._option;
            if (axisOption == this._definition._getParallelAxisOption())
            {
                return default(TAxisView);
            }

            if (axisOption.plots.Count == 0)
            {
                return default(TAxisView);
            }

            foreach (var axisView in this._valueAxisViews)
            {
                var axisDefinitionInView = axisView._getDefinition();
                if (axisDefinition._orientation == axisDefinitionInView._orientation && axisOption == axisDefinitionInView._option)
                {
                    return axisView;
                }
            }

            return default(TAxisView);
        }

        /// <summary>
        /// Builds the definition through the default built-in builders, passing an empty plugin
        /// list.
        /// </summary>
        protected IAxisDefinition _createAxisDefinition(IParallelCoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
        {
            var configPlugins = new List<IConfigPluginOption>();
            
            return _BuildInAxisDefinitionBuilderCollection._defaultBuildInAxisDefinitionBuilders()._axisDefinition(coordinateSystemDefinition, plotDefinition, axisOption, configPlugins);
        }

        #region layout&render
        /// <summary>
        /// Marks each parallel plot view's layout dirty so it is redone against the freshly laid
        /// out axes; other plot views are left as they are.
        /// </summary>
        private void _relayoutAxes()
        {
            var plotViews = this._getPlotViews();

            for (var i = 0; i < plotViews.Length; i++)
            {
                var plotView = plotViews[i];
                if (plotView is IParallelPlotView)
                {
                    (plotView as IParallelPlotView)._dirtyLayout();
                }
            }
        }

        protected override IPlotListView _createPlotListView()
        {
            return new _PlotListView<IParallelCoordinateSystemView>(this);
        }

        public override void _layoutData()
        {
            // Clearing first drops the previous pass's axes, so base._layoutData starts from an
            // empty list. Only afterwards are scales built and the axes view created from whatever
            // axes remain.
            this._valueAxisViews.setLength(0);

            base._layoutData();

            this._valueAxisViews.forEach(o=>o._createAxisScale());
            this._initScroll();
        }

        /// <summary>
        /// In scroll mode the layout policy gets the rectangle divided by the view sizes. For
        /// example, width 600 with horizontal view size 3 is laid out in width 200. The axes view,
        /// plots and base content then use the full rectangle.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._updateRectangle(rectangle);

            // Offsets are reset so each new layout starts unscrolled.
            this._referenceGroupX_ = 0;
            this._referenceGroupY_ = 0;

            var coordinatePolicy = this._getLayoutPolicy();
            if (this._canScroll())
            {
                var rect = rectangle.clone();

                if (this._horizontalViewSize != 1)
                {
                    rect.width = rect.width / this._horizontalViewSize;
                }

                if (this._verticalViewSize != 1)
                {
                    rect.height = rect.height / this._verticalViewSize;
                }

                var coordinateLayoutResult = coordinatePolicy._layoutCoordinateSystem(render, rect, context, this);
                this._contentRect_ = coordinateLayoutResult._plotLogicRect;
            }
            else
            {
                var coordinateLayoutResult = coordinatePolicy._layoutCoordinateSystem(render, rectangle, context, this);
                this._contentRect_ = coordinateLayoutResult._plotLogicRect;
            }

            // With no plot rectangle nothing more is laid out, and the existing scroll container
            // is left in place.
            if (this._contentRect_ == null)
            {
                return;
            }

            if (this._scrollableView_ != null)
            {
                this._scrollableView_._layout(render, rectangle, context);
            }

            this._relayoutAxes();
            base._layoutContent(render, rectangle, context);

            // The previous container is disposed before a new one is built, so at most one exists.
            if (this._container_ != null)
            {
                this._container_.dispose();
                this._container_ = null;
            }

            if (this._canScroll())
            {
                this._container_ = new _ScrollableContainer(this);
            }
        }

        /// <summary>
        /// Skipped in the label pass. In scroll mode the background is drawn by a callback inside a
        /// group built from the rectangle, its size divided by the view sizes and the current
        /// offsets, so _scrollTo can later move it. Otherwise any old group reference is dropped
        /// and the background is drawn directly.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (context._renderLabel)
            {
                return;
            }

            if (this._contentRect_ == null)
            {
                return;
            }

            // Copied to a local so the callback draws with the rectangle of this draw even if a
            // later layout replaces the field.
            var contentRect = this._contentRect_;

            if (this._canScroll())
            {
                var rectangle = this._rectangle();
                this._referenceGroup_ = render.createGroup("parallel-coordinate", null, _transform, rectangle,
                    rectangle.width / this._horizontalViewSize,
                    rectangle.height / this._verticalViewSize,
                    this._referenceGroupX_, this._referenceGroupY_,
                    (a) => this._drawBackground(a, contentRect, context));
                return;
            }

            this._referenceGroup_ = null;

            this._drawBackground(render, contentRect, context);
        }

        /// <summary>
        /// Pushes the current offsets to the group and flushes it; does nothing before the first
        /// scroll-mode draw.
        /// </summary>
        private void _flushReferenceGroup()
        {
            if (this._referenceGroup_ != null)
            {
                this._referenceGroup_.offsetX = this._referenceGroupX_;
                this._referenceGroup_.offsetY = this._referenceGroupY_;

                this._referenceGroup_.flush();
            }
        }

        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            // The axes view renders before the base class's children, so those are drawn after it.
            this._scrollableView_._render(render, context);

            base._renderChildren(render, context);
        }

        /// <summary>
        /// Stroke width 0 keeps the fill pass free of an outline, and the fill is drawn only if the
        /// plot area fill is not transparent. Fill none then keeps the border pass from refilling,
        /// and the border is drawn only when the style yields a positive stroke width.
        /// </summary>
        private void _drawBackground(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();

            render.strokeWidth = 0;
            this._applyBackgroundStyle(render);
            if (!_ColorUtility._isTransparent(render.fill))
            {
                render.drawRect(rectangle.left, rectangle.top, rectangle.width, rectangle.height, null, null);
            }

            _StyleUtility._applyFill(render, _CssColor._none());
            this._applyInnerBorderStyle(render);
            var strokeWidth = render.strokeWidth;
            if (strokeWidth.HasValue && strokeWidth.Value > 0)
            {
                render.drawRect(rectangle.left, rectangle.top, rectangle.width, rectangle.height, null, null);
            }

            render.restoreTransform();
        }
        protected void _applyBackgroundStyle(IRender render)
        {
            _OptionUtility._applyFillOption(render, this._definition._plotAreaOption.style.fill);
        }
        protected void _applyInnerBorderStyle(IRender render)
        {
            var style = this._definition._plotAreaOption.style;

            _StyleUtility._applyStroke(render, _CssColor._defaultStyleColor());
            _OptionUtility._applyInnerLineStyleFromPlotAreaStyleOption(render, style);
        }

        public override void dispose()
        {
            base.dispose();

            // The container is created and owned by this view, so it is disposed here as well.
            if (this._container_ != null)
            {
                this._container_.dispose();
                this._container_ = null;
            }
        } 
        #endregion

        #region test
        /// <summary>
        /// Answers only on this view's own z-level. A base hit wins; otherwise the axes view is
        /// tried, and null is returned when there is none.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel != currentZLevel)
            {
                return null;
            }

            HitTestResult result = base._hitTest(point, currentZLevel, prediction);
            if (result != null)
                return result;

            if (this._scrollableView_ != null)
            {
                result = this._scrollableView_._hitTest(point, currentZLevel, prediction);
            }
            else
            {
                result = null;
            }

            return result;
        }


        #endregion

        #region ICoordinateSystemView 成员
        public void _traverseAxisView<TContext>(ITraverseViewCallBack<IParallelAxisView, TContext> callback, TContext context)
        {
            var valueAxisView = this._valueAxisViews;

            foreach(var axisView in valueAxisView)
            {
                callback.Invoke(axisView, context);
            }
        }

        /// <summary>
        /// Finds or creates the value axis for one plot's category slot. Only Y or null options are
        /// accepted. Without a matching definition, one is built from the given option, else the
        /// shared parallel axis option, else an empty Y axis. A reused view hands its index to
        /// categoryValue. A new view goes right after the last axis with the same category index,
        /// or at the end if none has it.
        /// </summary>
        public IParallelAxisView _attachAxisView(IAxisOption axisOption, IPlotDefinition plotDefinition, IParallelCategoryValueModel categoryValue)
        {
            if (axisOption != null && axisOption.type != AxisType.Y)
            {
                throw new RuntimeError(ErrorCode.UnexpectedValue);
            }

            var axisDefinition = this._findAxisDefintion(this._definition._axisDefinitions, plotDefinition, axisOption);
            if (axisDefinition == null)
            {
                IAxisOption option;
                if (axisOption != null)
                {
                    option = axisOption;
                }
                else if (this._definition._getParallelAxisOption() != null)
                {
                    option = this._definition._getParallelAxisOption();
                }
                else
                {
                    option = _AxisUtility._buildEmptyAxis(AxisType.Y);
                }

                axisDefinition = this._createAxisDefinition(this._definition, plotDefinition, option);
            }

            var result = this._getAttachedAxisView(axisDefinition, categoryValue);
            if (result != null)
            {
                categoryValue._updateIndex(result._getCategoryValue()._getIndex());
                return result;
            }

            var axisView2 = this._createAxisView(this, axisDefinition);
            if (axisView2 == null)
            {
                // When the factory returns null, nothing is inserted and null is returned.
                return axisView2;
            }

            // Example: for axes with indices 0, 1 and 2 and a new value with index 1, the backward
            // scan stops at position 1. The new view goes to position 2 and takes index 2, and the
            // former position-2 axis is renumbered to 3.
            var efdb = this._valueAxisViews;
            var midxIndex = efdb.Count;
            for (var ix = efdb.Count - 1; ix >= 0; ix--)
            {
                var axisView = efdb[ix];
                if (categoryValue._getIndex() != axisView._getCategoryValue()._getIndex())
                {
                    continue;
                }

                midxIndex = ix + 1;
                break;
            }

            axisView2._setCategoryValue(categoryValue);

            categoryValue._updateIndex(midxIndex);
            efdb.splice(midxIndex, 0, axisView2);

            for (var ix = midxIndex + 1; ix < efdb.Count; ix++)
            {
                var axisView = efdb[ix];
                axisView._getCategoryValue()._updateIndex(ix);
            }
            return axisView2;
        } 
        #endregion

        #region IScrollableContainerOwner 成员

        /// <summary>
        /// Returns null when that direction cannot scroll, its bar is hidden, or no DOM manager is
        /// found. The bar covers the view rectangle plus an 11-unit strip on the cross axis, so a
        /// horizontal bar over 400x300 uses 400x311. The view size is the rectangle divided by the
        /// view sizes.
        /// </summary>
        public IScrollbar _createScrollbar(Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                if (this._horizontalViewSize == 1 || this._horizontalScrollbarVisible == false)
                {
                    return null;
                }
            }
            else if (orientation == Orientation.Vertical)
            {
                if (this._verticalViewSize == 1 || this._verticalScrollbarVisible == false)
                {
                    return null;
                }
            }

            var domManager = _DvViewUtility._domManager(this._getLayoutView()._getPlotAreaView()._getDvView());
            if (domManager == null)
            {
                return null;
            }

            var rectangle = this._rectangle();
            var viewSize = new Size(rectangle.width / this._horizontalViewSize, rectangle.height / this._verticalViewSize);
            var borderSize = 11;

            var scrollbarRect = new Rect(rectangle.left, rectangle.top, orientation == Orientation.Horizontal ? rectangle.width : rectangle.width + borderSize,
                orientation == Orientation.Horizontal ? rectangle.height + borderSize : rectangle.height);
            return _ScrollUtility._buildScrollbar(orientation, scrollbarRect, viewSize, domManager);
        }

        /// <summary>
        /// Only in scroll mode is the background group moved; the plot list and the axes view get
        /// the offsets in every case.
        /// </summary>
        public void _scrollTo(double x, double y)
        {
            if (this._canScroll())
            {
                this._referenceGroupX_ = x;
                this._referenceGroupY_ = y;
                this._flushReferenceGroup();
            }

            this._plotListView._scrollTo(x, y);

            if (this._scrollableView_ != null)
            {
                this._scrollableView_._scrollTo(x, y);
            }
        }

        #endregion


        #region IView 成员

        /// <summary>
        /// Counts as hit when the point lies within this view's rectangle.
        /// </summary>
        public bool _isHitTested(double x, double y)
        {
            return this._rectangle().contains(new Point(x, y));
        }

        #endregion
    }
}
