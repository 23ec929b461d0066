/*
 * Shared base for parallel-coordinate chart views: it collects value axis views on each layout
 * pass, lays out and draws the plot area background and border, and scrolls when the content is
 * larger than one page. _layoutData empties the axis list and runs the base data layout. It then
 * builds a scale for every collected axis view and wraps them in a horizontal axes view.
 * _layoutContent computes the plot rectangle, shrinking it to one page when scrolling, then lays
 * out the axes view and plot views and rebuilds the vertical scroll container. _scrollTo keeps the
 * scroll group offsets, the plot list and the axes view in step.
 */
using System;
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{

    public abstract class _BaseParallelCoordinateSystemView<TAxisView> : _ScrollableCoordinateSystemView<ILayoutView, IParallelCoordinateSystemDefinition, IPlotListView>, IParallelCoordinateSystemView, IScrollableContainerOwner where TAxisView : IParallelAxisView
    {
        /// <summary>
        /// Recreated at the end of every _layoutContent, and only when scrolling is possible; the
        /// previous instance is disposed first, and dispose releases the current one.
        /// </summary>
        private IScrollableContainer _verticalScroller;
        /// <summary>
        /// Holds the _ParallelAxesView that _initScroll builds from _valueAxisViews; it is laid
        /// out, rendered, hit-tested and scrolled alongside the plots.
        /// </summary>
        private IScrollableView _horizontalScroller;
        /// <summary>
        /// Plot logic rectangle from the layout policy; while it is null, _layoutContent stops
        /// early and _drawView draws nothing.
        /// </summary>
        private IRectangle _plotRect;
        /// <summary>
        /// Exists only after a _drawView call made while scrolling is possible; _updateScroll
        /// pushes new offsets into it.
        /// </summary>
        private IReferenceGroupRenderEngineElement _scrollGroup;
        /// <summary>
        /// Scroll offsets are reset to 0 by every _layoutContent and set by _scrollTo.
        /// </summary>
        private double _horizontalOffset;
        private double _verticalOffset;

        /// <summary>
        /// Kept ordered so that each view's category value index equals its position in the list;
        /// _attachAxisView maintains this.
        /// </summary>
        protected readonly List<TAxisView> _valueAxisViews;
        /// <summary>
        /// Both flags default to true; _createScrollbar returns no scrollbar for a direction whose
        /// flag is false.
        /// </summary>
        protected bool _horizontalScrollbarVisible;
        protected bool _verticalScrollbarVisible;

        protected abstract ICoordinateSystemViewLayoutPolicy _getLayoutPolicy();
        protected abstract TAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition);

        public _BaseParallelCoordinateSystemView(ILayoutView ownerView, IParallelCoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
            _valueAxisViews = new List<TAxisView>();

            this._verticalScroller = null;
            this._horizontalScroller = null;
            this._plotRect = null;
            this._scrollGroup = null;
            this._horizontalOffset = 0;
            this._verticalOffset = 0;
            this._horizontalScrollbarVisible = true;
            this._verticalScrollbarVisible = true;
        }

        /// <summary>
        /// Virtual, so a subclass can extend what is built once the axis list is complete.
        /// </summary>
        protected virtual void _initScroll()
        {
            this._horizontalScroller = this._createAxesView(this._valueAxisViews);
        }

        protected bool _canScroll()
        {
            // A view size of 1 means the content fits one page; any other value in either
            // direction turns scrolling on.
            return ((this._horizontalViewSize != 1) || (this._verticalViewSize != 1));
        }

        protected _ParallelAxesView _createAxesView(List<TAxisView> axisViews)
        {
            // _ParallelAxesView takes the axes through the interface, so each generic view is cast
            // to IParallelAxisView.
            var axisScales = ArrayExtension.map<IParallelAxisView, TAxisView>(axisViews, a => (IParallelAxisView)a);

            return new _ParallelAxesView(this, axisScales);
        }

        /// <summary>
        /// Matches on the option object itself. No option or no definitions with it gives null.
        /// Several matches give the one whose orientation fits: X is horizontal and Y vertical,
        /// reversed when the plot swaps axes. A single match is returned if it lists the plot by
        /// name, otherwise only if its orientation fits.
        /// </summary>
        protected IAxisDefinition _findAxisDefintion(List<IAxisDefinition> axisDefinitions, IPlotDefinition plotDefinition, IAxisOption axisOption)
        {
            if (axisOption != null)
            {
                var swapAxes = plotDefinition._plotConfigOption.swapAxes;
                var plotName = plotDefinition._plotOption.name;

                Orientation orientation;
                if (!swapAxes)
                {
                    orientation = axisOption.type == AxisType.X ? Orientation.Horizontal : Orientation.Vertical;
                }
                else
                {
                    orientation = axisOption.type == AxisType.X ? Orientation.Vertical : Orientation.Horizontal;
                }

                // Compares references, so an equal but separate option object does not match.
                axisDefinitions = ArrayExtension.filter<IAxisDefinition>(axisDefinitions, a => a._option == axisOption);

                if (axisDefinitions.Count == 0)
                {
                    return null;
                }

                if (axisDefinitions.Count != 1)
                {
                    return _Util.find<IAxisDefinition>(axisDefinitions, a => a._orientation == orientation);
                }

                var axisDefinition = ArrayExtension.get<IAxisDefinition>(axisDefinitions, 0);
                // A plot named explicitly by the axis option is accepted even when the orientation
                // differs.
                if (ArrayExtension.indexOf<string>(axisDefinition._option.plots, plotName) >= 0)
                {
                    return axisDefinition;
                }
                if (axisDefinition._orientation != orientation)
                {
                    return null;
                }
                return axisDefinition;
            }
            return null;
        }

        /// <summary>
        /// Reuses an existing view only when its definition has the same orientation and the very
        /// same option object. An axis built from the shared parallel axis option, or one whose
        /// option lists no plots, is never reused, so the caller creates a fresh view for it.
        /// </summary>
        protected TAxisView _getAttachedAxisView(IAxisDefinition axisDefinition, IParallelCategoryValueModel categoryValue)
        {
            var axisOption = axisDefinition._option;
            var definition = this._definition;
            var parallelAxisOption = definition._getParallelAxisOption();
            if (axisOption == parallelAxisOption)
            {
                // default(TAxisView) tells _attachAxisView to create a new view.
                return default(TAxisView);
            }
            if (axisOption.plots.Count != 0)
            {
                var axisViews = this._valueAxisViews;
                foreach (TAxisView axisView in axisViews)
                {
                    var view = axisView;
                    if (axisDefinition._orientation != view._getDefinition()._orientation)
                    {
                        continue;
                    }
                    if (axisOption != view._getDefinition()._option)
                    {
                        continue;
                    }
                    return view;
                }
            }
            return default(TAxisView);
        }

        protected IAxisDefinition _createAxisDefinition(IParallelCoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
        {
            // An empty plugin list, so the built-in builders create the definition without config
            // plugins.
            var configPluginOptions = new List<IConfigPluginOption>();

            return _BuildInAxisDefinitionBuilderCollection._defaultBuildInAxisDefinitionBuilders()._axisDefinition(coordinateSystemDefinition, plotDefinition, axisOption, configPluginOptions);
        }

        /// <summary>
        /// Marks every parallel plot view's layout dirty so it is recomputed against the new plot
        /// rectangle; other plot views are left alone.
        /// </summary>
        private void _dirtyLayoutByPlotView()
        {
            var plotViews = this._getPlotViews();

            for (int i = 0; i < plotViews.Length; i++)
            {
                var plotView = plotViews[i];
                if ((plotView is IParallelPlotView))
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
            // Cleared before the base pass so that only axis views attached during this pass
            // remain in the list.
            ArrayExtension.setLength<TAxisView>(this._valueAxisViews, 0);

            base._layoutData();

            // Scales are built after the base pass, once the full set of axis views is known.
            ArrayExtension.forEach<TAxisView>(this._valueAxisViews, axisView => axisView._createAxisScale());

            // Runs last so the axes view wraps the complete list with its scales built.
            this._initScroll();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._updateRectangle(rectangle);

            // Resetting here means every relayout puts the view back at its origin.
            this._horizontalOffset = 0;
            this._verticalOffset = 0;

            var coordinateSystemViewLayoutPolicy = this._getLayoutPolicy();

            if (this._canScroll())
            {
                // Cloned so the caller's rectangle stays unchanged. For example, with a vertical
                // view size of 2 and a height of 400, layout runs on a 200-high rectangle, so the
                // plot rectangle describes a single page.
                var plotAreaRect = rectangle.clone();
                if (this._verticalViewSize != 1)
                {
                    plotAreaRect.height = plotAreaRect.height / this._verticalViewSize;
                }
                if (this._horizontalViewSize != 1)
                {
                    plotAreaRect.width = plotAreaRect.width / this._horizontalViewSize;
                }

                var coordinateSystemLayoutResult = coordinateSystemViewLayoutPolicy._layoutCoordinateSystem(render, plotAreaRect, context, this);

                this._plotRect = coordinateSystemLayoutResult._plotLogicRect;
            }
            else
            {
                var coordinateSystemLayoutResult = coordinateSystemViewLayoutPolicy._layoutCoordinateSystem(render, rectangle, context, this);

                this._plotRect = coordinateSystemLayoutResult._plotLogicRect;
            }

            // The policy may yield no plot area; the axes view, the plot views and the scroll
            // container are then left as they were.
            if (this._plotRect == null)
            {
                return;
            }

            // The axes view is laid out against the full rectangle, not the page-sized one.
            if (this._horizontalScroller != null)
            {
                this._horizontalScroller._layout(render, rectangle, context);
            }

            this._dirtyLayoutByPlotView();

            base._layoutContent(render, rectangle, context);

            if (this._verticalScroller != null)
            {
                this._verticalScroller.dispose();
                this._verticalScroller = null;
            }

            // The container is rebuilt only when scrolling is possible; otherwise
            // _verticalScroller stays null after the dispose above.
            if (this._canScroll())
            {
                this._verticalScroller = new _ScrollableContainer(this);
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Nothing of this view is drawn in the label pass.
            if (context._renderLabel)
            {
                return;
            }

            if (this._plotRect == null)
            {
                return;
            }

            var plotRect = this._plotRect;

            // Without scrolling, the background is drawn directly and any stale group is dropped,
            // so _updateScroll becomes a no-op.
            if (!this._canScroll())
            {
                this._scrollGroup = null;
                this._drawBackground(render, plotRect, context);
                return;
            }

            var rect = this._rectangle();

            // The group's viewport is one page: with a width of 800 and a horizontal view size of
            // 2 it is 400 wide. It starts at the current offsets and draws the background through
            // the callback.
            this._scrollGroup = render.createGroup("parallel-coordinate"
                , null
                , this._transform
                , rect
                , rect.width / this._horizontalViewSize
                , rect.height / this._verticalViewSize
                , this._horizontalOffset
                , this._verticalOffset
                , new CallbackGroupContentDraw(a => this._drawBackground(a, plotRect, context)));
        }

        /// <summary>
        /// Moves the existing group to the stored offsets and flushes it, which avoids a full
        /// redraw; it does nothing when no group was created.
        /// </summary>
        private void _updateScroll()
        {
            if (this._scrollGroup == null)
            {
                return;
            }

            this._scrollGroup.offsetX = this._horizontalOffset;
            this._scrollGroup.offsetY = this._verticalOffset;

            this._scrollGroup.flush();
        }

        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            // Dereferenced without a check, so _layoutData must have run _initScroll before the
            // first render.
            this._horizontalScroller._render(render, context);

            base._renderChildren(render, context);
        }

        /// <summary>
        /// Draws the fill first, and only when the fill is not transparent. The fill is then set to
        /// none, so the second rectangle shows only the border. beginTransform and restoreTransform
        /// bracket the render state changes.
        /// </summary>
        private void _drawBackground(IRender a, IRectangle b, IRenderContext c)
        {
            a.beginTransform();

            // Starting at width 0 means no border is drawn unless the plot area style sets a
            // stroke width.
            a.strokeWidth = 0;

            this._applyBackgroundStyle(a);

            if (!_ColorUtility._isTransparent(a.fill))
            {
                a.drawRect(b.left, b.top, b.width, b.height);
            }

            _StyleUtility._applyFill(a, _CssColor.NoneColor());

            this._applyInnerBorderStyle(a);

            // The border rectangle is drawn only for a positive stroke width.
            if (a.strokeWidth != null && a.strokeWidth > 0)
            {
                a.drawRect(b.left, b.top, b.width, b.height);
            }

            a.restoreTransform();
        }

        protected void _applyBackgroundStyle(IRender render)
        {
            _OptionUtility._applyFillOption(render, this._definition._plotAreaOption.style.fill);
        }

        protected void _applyInnerBorderStyle(IRender render)
        {
            var style = this._definition._plotAreaOption.style;

            // The default stroke colour is applied first, and the plot area's inner line style may
            // override it.
            _StyleUtility._applyStroke(render, _CssColor._defaultStyleColor());

            _OptionUtility._applyInnerLineStyleFromPlotAreaStyleOption(render, style);
        }

        public override void dispose()
        {
            base.dispose();

            // The scroll container is released after the base view is disposed, and the field is
            // cleared.
            this._verticalScroller?.dispose();
            this._verticalScroller = null;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Hit testing only answers at this view's own z-level.
            if (this._zLevel != currentZLevel)
            {
                return null;
            }

            // Base content wins. The axes view is tried only when nothing in the base view was
            // hit.
            var a = base._hitTest(point, currentZLevel, prediction);

            if (a != null)
            {
                return a;
            }

            var horizontalHitTestResult = this._horizontalScroller?._hitTest(point, currentZLevel, prediction);
            if (horizontalHitTestResult != null)
            {
                return horizontalHitTestResult;
            }

            return null;
        }

        /// <summary>
        /// Visits the axis views in list order, which is their category index order.
        /// </summary>
        public void _traverseAxisView<TContext>(ITraverseViewCallBack<IParallelAxisView, TContext> callback, TContext context)
        {
            for (var i = 0; i < this._valueAxisViews.Count; i++)
            {
                callback(this._valueAxisViews[i], context);
            }
        }

        /// <summary>
        /// Only Y axis options are accepted; any other type throws. Without a matching definition,
        /// one is created from the given option, the shared parallel axis option, or an empty Y
        /// axis, in that order of preference. A reusable view copies its index into categoryValue;
        /// otherwise a new view is created and inserted in category order.
        /// </summary>
        public IParallelAxisView _attachAxisView(IAxisOption axisOption, IPlotDefinition plotDefinition, IParallelCategoryValueModel categoryValue)
        {
            IAxisDefinition axisDefinition = null;

            var axisView = default(TAxisView);//如果axisView为null，便会创建一个新的轴；否则会选择一个已经存在的轴重用
            IAxisOption oriAxisOption = null;

            if (axisOption != null)
            {
                if (axisOption.type != AxisType.Y)
                {
                    throw new RuntimeError(ErrorCode.UnexpectedValue);
                }
            }

            axisDefinition = this._findAxisDefintion(this._definition._axisDefinitions, plotDefinition, axisOption);

            if (axisDefinition == null)
            {
                if (axisOption != null)
                {
                    oriAxisOption = axisOption;
                }
                else if (this._definition._getParallelAxisOption() is null)
                {
                    oriAxisOption = _AxisUtility._buildEmptyAxis(AxisType.Y);
                }
                else
                {
                    oriAxisOption = this._definition._getParallelAxisOption();
                }

                axisDefinition = this._createAxisDefinition(this._definition, plotDefinition, oriAxisOption);
            }

            axisView = this._getAttachedAxisView(axisDefinition, categoryValue);

            if (axisView != null)
            {
                categoryValue._updateIndex(axisView._getCategoryValue()._getIndex());
                return axisView;
            }

            axisView = this._createAxisView(this, axisDefinition);

            // A subclass may decline to create a view; null is then returned and nothing is
            // inserted.
            if (axisView == null)
            {
                return axisView;
            }

            List<TAxisView> axisViews = this._valueAxisViews;

            // The new view goes after the last view with the same category index, or at the end if
            // there is none. For example, with indices [0,1,1,2] and a new category index of 1,
            // the scan skips position 3 (index 2) and stops at position 2, so the insert index is
            // 3.
            int insertIndex = axisViews.Count, lastValueAxisViewsIndex = axisViews.Count - 1;

            while ((lastValueAxisViewsIndex >= 0))
            {
                var categoryIndex = categoryValue._getIndex();
                var lastTAxisView = ArrayExtension.get<TAxisView>(axisViews, lastValueAxisViewsIndex);

                if ((categoryIndex == lastTAxisView._getCategoryValue()._getIndex()))
                {
                    insertIndex = lastValueAxisViewsIndex + 1;
                    break;
                }

                lastValueAxisViewsIndex--;
            }

            axisView._setCategoryValue(categoryValue);
            // The category value records its new list position.
            categoryValue._updateIndex(insertIndex);
            ArrayExtension.splice<TAxisView>(axisViews, insertIndex, 0, axisView);//将axisView插在指定索引的位置

            // Views after the insertion point move one place on. Continuing the example, the view
            // with index 2 now sits at position 4, so its index becomes 4.
            int propertyIndex = insertIndex + 1;

            while ((propertyIndex < axisViews.Count))
            {
                var axisView2 = ArrayExtension.get<TAxisView>(axisViews, propertyIndex);
                axisView2._getCategoryValue()._updateIndex(propertyIndex);

                propertyIndex++;
            }

            return axisView;
        }

        public IScrollbar _createScrollbar(Orientation orientation)
        {
            // Returns no scrollbar when that direction fits one page or its scrollbar is hidden; a
            // missing DOM manager also yields null.
            if (orientation == Orientation.Horizontal)
            {
                if (this._horizontalViewSize == 1)
                {
                    return null;
                }

                if (this._horizontalScrollbarVisible == false)
                {
                    return null;
                }
            }
            else if (orientation == Orientation.Vertical)
            {
                if (this._verticalViewSize == 1)
                {
                    return null;
                }

                if (this._verticalScrollbarVisible == false)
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

            // The page size is the view rectangle divided by the view size in each direction.
            var pageSize = new Size(rectangle.width / this._horizontalViewSize, rectangle.height / this._verticalViewSize);

            var length = 11;

            // The rectangle grows by length in the other dimension: a horizontal bar adds 11 to
            // the height, and a vertical bar adds 11 to the width.
            var buildScrollbarRect = new Rect(rectangle.left, rectangle.top, orientation == Orientation.Horizontal ? rectangle.width : rectangle.width + length, orientation == Orientation.Horizontal ? rectangle.height + length : rectangle.height);

            return _ScrollUtility._buildScrollbar(orientation, buildScrollbarRect, pageSize, domManager);
        }

        public void _scrollTo(double x, double y)
        {
            // Offsets are stored and applied only when scrolling is possible, but the plot list
            // and the axes view always receive the scroll call.
            if (this._canScroll())
            {
                this._horizontalOffset = x;
                this._verticalOffset = y;
                this._updateScroll();
            }

            this._plotListView._scrollTo(x, y);

            if ((this._horizontalScroller != null))
            {
                this._horizontalScroller._scrollTo(x, y);
            }
        }

        public bool _isHitTested(double x, double y)
        {
            // Tests the point against the view's current rectangle.
            var rectangle = this._rectangle();

            return rectangle.contains(new Point(x, y));
        }
    } //end class
}
