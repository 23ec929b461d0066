/*
 * Builds a chart's plot area: it creates child layout views from the plot area definition, feeds
 * them data, builds back and front legend layers from plugins, and then lays out, draws and
 * hit-tests them. `_loadDataSources` hands data to every layout view that accepts it, generates
 * plot overlays, and only then builds the legend layers, so the legend layers stay null until data
 * has been loaded. `_layout` reruns `_layoutData` when `_isDataDirty` is set and then lets the
 * base layout call `_layoutInnerContent`. That method sizes both legend layers first and gives the
 * plots the intersection of the rectangles they leave. Drawing runs back legends, layout views,
 * then front legends, and hit testing walks the same stack in reverse. The same object also
 * answers model queries (legends, plot panes, shapes, tracker and tooltip lookups) through
 * `queryInterface`.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotAreaView :
      _BaseLayoutListView<IDvView>
      , IPlotAreaView
      , IQueryShowTrackerViewModel
      , IViewModel
      , IQueryShowTooltipModel
      , IPlotAreaModel
      , IShapeModel
    {
        /// <summary>
        /// Cache for `_id`; it stays null until the first `_id` call fills it.
        /// </summary>
        private string _identity;
        /// <summary>
        /// Null until `_buildLegendLayers` runs, and stays null when the legend layer definition
        /// has no back builder; every use checks for null.
        /// </summary>
        private ILegendLayerView _backLegendLayerView;
        /// <summary>
        /// Same lifecycle as the back layer, but this layer is drawn over the plots and hit-tested
        /// before them.
        /// </summary>
        private ILegendLayerView _frontLegendLayerView;
        /// <summary>
        /// Backing field for `_isDataDirty`; the constructor clears it, and only the property
        /// setter changes it.
        /// </summary>
        private bool _dataDirty;

        /// <summary>
        /// Returns the first category value view of the axis whose area contains the point. Returns
        /// null when the axis is null or when no view contains the point.
        /// </summary>
        private IViewModel _findCategoryValueView(IAxisView axisView, IPoint point)
        {
            if (axisView != null)
            {
                foreach (var c in axisView._categoryValueViews())
                {
                    if (c.contains(point))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        private void _generatePlotOverlays()
        {
            foreach (var plotView in _getPlotViews())
            {
                plotView._generateOverlays();
            }
        }

        /// <summary>
        /// Resolves the legend layer definition from the plot area plugins and the plugin
        /// collection, and builds one set of legend views. That same set is passed to both the back
        /// and front layer builders. A layer whose builder is null is left untouched.
        /// </summary>
        private void _buildLegendLayers()
        {
            var plugins = _definition._plotAreaOption.plugins;
            var pc = _definition._pluginCollection;

            var di = _BuildInLegendLayerDefinitionBuilderCollection._buildInLegendLayerDefinitionBuilders()._legendLayerDefinition(plugins, pc);

            var legendViews = new _LegendViewsBuilder(di._getLegendViewBuilder()).build(this);

            if (di._backLegendLayerViewBuilder != null)
            {
                _backLegendLayerView = di._backLegendLayerViewBuilder._buildLegendLayerView(this, legendViews);
            }
            if (di._frontLegendLayerViewBuilder != null)
            {
                _frontLegendLayerView = di._frontLegendLayerViewBuilder._buildLegendLayerView(this, legendViews);
            }
        }

        /// <summary>
        /// Built once in the constructor from the definition's palette color provider, and kept for
        /// the life of this view.
        /// </summary>
        public IColorIterator _colorIterator { get; private set; }

        protected readonly IPlotAreaDefinition _definition;

        /// <summary>
        /// The view starts with clean data; layout only recomputes data after something sets
        /// `_isDataDirty`.
        /// </summary>
        public _PlotAreaView(IDvView ownerView, IPlotAreaDefinition definition) : base(ownerView)
        {
            _definition = definition;
            _colorIterator = new _ColorIterator(definition._paletteColorProvider);
            _isDataDirty = false;
        }

        public IPlotAreaDefinition _getDefinition()
        {
            return _definition;
        }

        /// <summary>
        /// Creates one layout view per layout definition, in definition order. A definition for
        /// which `_createLayoutView` returns null is skipped, so the result can be shorter than the
        /// definition list.
        /// </summary>
        protected override List<ILayoutView> _createLayoutViews()
        {
            var t = new List<ILayoutView>();

            foreach (var layoutDef in _createLayoutDefinitions())
            {
                var layoutView = _createLayoutView(this, layoutDef);

                if (layoutView == null)
                {
                    continue;
                }

                t.push(layoutView);

            }

            return t;
        }

        /// <summary>
        /// The layout definitions are derived from the definition itself, its plot options and the
        /// axis options of the plot area.
        /// </summary>
        protected List<ILayoutDefinition> _createLayoutDefinitions()
        {
            return _LayoutDefinitionListBuilder.__layoutDefinitionListBuilder._buildLayoutDefinitions(_definition, _definition._plotOptions, _definition._plotAreaOption.axes);
        }

        protected override IPaddingOption _paddings()
        {
            return _definition._plotAreaOption.padding;
        }

        /// <summary>
        /// Gathers the plot views of every layout view into one new list, keeping layout view
        /// order; the list is rebuilt on each call.
        /// </summary>
        public List<IPlotView> _getPlotViews()
        {
            var plotViews = new List<IPlotView>();

            foreach (var layoutView in _getLayoutViews())
            {
                plotViews.push(layoutView._findAllPlotViews().toArray());
            }

            return plotViews;
        }

        /// <summary>
        /// Back layer legends come first, then front layer legends. The list is empty before
        /// `_buildLegendLayers` has run or when neither layer exists.
        /// </summary>
        public List<ILegendView> _getLegendViews()
        {
            var legendsView = new List<ILegendView>();
            
            if (_backLegendLayerView != null)
            {
                legendsView.push(_backLegendLayerView._getLegendViews().toArray());
            }

            if (_frontLegendLayerView != null)
            {
                legendsView.push(_frontLegendLayerView._getLegendViews().toArray());
            }

            return legendsView;
        }

        public IDvView _getDvView()
        {
            return _ownerView;
        }

        /// <summary>
        /// Only layout views that implement `ILoadDataSource` receive the data; the others are
        /// skipped.
        /// </summary>
        public void _loadDataSources(IDataSourceDictionary dataSources)
        {
            foreach (var v in _getLayoutViews())
            {
                if (v is ILoadDataSource v2)
                {
                    v2._loadDataSources(dataSources);
                }
            }

            //generate legend data view after data has been loaded.
            _generatePlotOverlays();
            // This must follow data loading and overlay generation, because the legend views are
            // built from plot data that only exists after both steps.
            _buildLegendLayers();
        }

        /// <summary>
        /// Lays out the data of each layout view first. `_layoutDataCore` then refreshes the
        /// legends, so legend data models see the plots' fresh data.
        /// </summary>
        public override void _layoutData()
        {
            foreach (var v in _getLayoutViews())
            {
                v._layoutData();
            }

            _layoutDataCore();
        }

        private void _layoutDataCore()
        {
            var legendViews = _getLegendViews();

            // Each legend's data model is refreshed against this plot area, so legends follow the
            // current plot data.
            legendViews.forEach(a => a._getDataModel()._refresh(this));
        }

        /// <summary>
        /// When true, the next `_layout` call redoes the data layout before computing geometry.
        /// </summary>
        public bool _isDataDirty
        {
            get => _dataDirty;
            set => _dataDirty = value;
        }

        public override IPlotAreaView _getPlotAreaView()
        {
            return this;
        }

        /// <summary>
        /// The identity is computed once and then reused, even if this view's index within its
        /// owner later changes.
        /// </summary>
        public override string _id()
        {
            if (_identity == null)
            {
                _identity = _createIdentityContent();
            }
            return _identity;
        }

        protected string _createIdentityContent()
        {
            // Hashes the text "plot-area" followed by this view's index in the owning view. For
            // example, index 2 hashes "plot-area2", so plot areas at different indexes get
            // different inputs.
            return _Util.HashCode("plot-area" + _getDvView()._indexOfPlotAreaView(this).ToString());
        }

        /// <summary>
        /// Tests the topmost content first: front legends, then layout views from last to first,
        /// then back legends, and finally the plot area itself.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult result = null;

            var rect = _getRectangle();

            // Without a laid-out rectangle there is nothing to test here, so the base class
            // decides.
            if (rect == null)
            {
                return base._hitTest(point, currentZLevel, prediction);
            }

            // On its own z level, a point outside the rectangle cannot hit this view. On other z
            // levels this check is skipped, so children are still tested.
            if (_zLevel == currentZLevel && !rect.contains(point))
            {
                return base._hitTest(point, currentZLevel, prediction);
            }

            if (_frontLegendLayerView != null)
            {
                result = _frontLegendLayerView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }

            // Layout views are drawn in list order, so walking the list in reverse tests the
            // last-drawn view first.
            foreach (var layoutView in _getLayoutViews().slice().reverse())
            {
                result = layoutView != null ? layoutView._hitTest(point, currentZLevel, prediction) : null;
                if (result != null)
                {
                    return result;
                }
            }

            if (_backLegendLayerView != null)
            {
                result = _backLegendLayerView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }

            // A point that hits no child becomes a plot area hit only on this view's own z level.
            if (_zLevel != currentZLevel)
            {
                return base._hitTest(point, currentZLevel, prediction);
            }

            result = new HitTestResult(point, this, this, ElementType.PlotArea);

            // A null prediction accepts any result. Otherwise a rejected plot area hit yields null
            // rather than falling back to the base class.
            if (prediction == null || prediction.predicate(result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Applies the plot area style option first and then its text style option to the render
        /// state.
        /// </summary>
        protected void _applyStyle(IRender render)
        {
            _OptionUtility._applyStyleOption(render, _definition._plotAreaOption.style);
            _OptionUtility._applyTextStyleOption(render, _definition._plotAreaOption.textStyle);
        }

        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            //for data binding: plot content should be generated first.
            //plot region should be calculated later.

            if (_isDataDirty)
            {
                // Data layout runs before the base layout, so plot regions are computed from
                // up-to-date plot content.
                _layoutData();
            }

            base._layout(render, rectangle, context);
        }

        /// <summary>
        /// Computes the plots' rectangle and lays out every child inside one transform. The label
        /// lists on the context are reset at the start and again at the end, so collected labels do
        /// not leak into other views.
        /// </summary>
        protected override void _layoutInnerContent(IRender render, IRectangle excludedPaddingsRectangle, IRenderContext context)
        {
            render.beginTransform();

            _applyStyle(render);

            context._labels = new List<_RectangleShape>();
            context._axisLabels = new List<_RectangleShape>();
            context._legendsLabels = new List<IRectangle>();

            context._innerPlotAreaRect = null;

            // Cloned before clamping, so the caller's rectangle is not altered; negative sizes are
            // clamped to zero.
            excludedPaddingsRectangle = excludedPaddingsRectangle.clone();
            if (excludedPaddingsRectangle.width < 0)
            {
                excludedPaddingsRectangle.width = 0;
            }
            if (excludedPaddingsRectangle.height < 0)
            {
                excludedPaddingsRectangle.height = 0;
            }

            // Margins are fractions of the padded size. For example, with width 400, left 0.1 and
            // right 0.05, left moves by 40 and the width becomes 400 − 60 = 340.
            var m = _definition._plotAreaOption.plotsMargin;
            context._plotsMarginRectangle = null;

            if (m != null)
            {
                var r = excludedPaddingsRectangle.clone();
                double cw = r.width, ch = r.height;

                r.left += m.left * cw;
                r.width = r.width - (m.left * cw + m.right * cw);
                r.top += m.top * ch;
                r.height = r.height - (m.top * ch + m.bottom * ch);

                context._plotsMarginRectangle = r;
            }

            //计算背景legend layer的size
            IRectangle legendsOfBelowLayoutRectangle = excludedPaddingsRectangle;
            if (_backLegendLayerView != null)
            {
                // The layer returns the rectangle left over after placing its legends; without the
                // layer, the full padded rectangle is used.
                legendsOfBelowLayoutRectangle = _backLegendLayerView._layout(render, excludedPaddingsRectangle, context);
            }

            //计算前景legend layer的size
            IRectangle legendsOfAboveLayoutRectangle = excludedPaddingsRectangle;
            if (_frontLegendLayerView != null)
            {
                legendsOfAboveLayoutRectangle = _frontLegendLayerView._layout(render, excludedPaddingsRectangle, context);
            }

            // Plots get only the space that both legend layers leave free; a negative size from
            // the intersection is clamped to zero.
            var plotsLayoutRect = _RectangleUtility._intersectionOfRectangle(legendsOfBelowLayoutRectangle, legendsOfAboveLayoutRectangle);

            if (plotsLayoutRect.width < 0)
            {
                plotsLayoutRect.width = 0;
            }
            if (plotsLayoutRect.height < 0)
            {
                plotsLayoutRect.height = 0;
            }
            // A copy is exposed to children during their layout and cleared afterwards, so it is
            // only valid inside this loop.
            context._innerPlotAreaRect = plotsLayoutRect.clone();

            //Layout plots
            foreach (var layoutView in _getLayoutViews())
            {
                layoutView._layout(render, plotsLayoutRect, context);
            }

            context._innerPlotAreaRect = null;
            context._legendsLabels = new List<IRectangle>();
            context._axisLabels = new List<_RectangleShape>();
            context._labels = new List<_RectangleShape>();
            context._plotsMarginRectangle = null;
            render.restoreTransform();
        }

        /// <summary>
        /// Draws the plot area frame only when the fill is not transparent or the stroke width is
        /// positive.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();

            _applyBorderStyle(render);
            _applyBackgroundStyle(render);

            var rect = _getRectangle().clone();

            if (!_ColorUtility._isTransparent(render.fill) || (render.strokeWidth != null && render.strokeWidth.Value > 0))
            {
                double strokeWidth = render.strokeWidth ?? 0;

                //把底边贴到坐标内
                render.drawRect(
                  rect.left + strokeWidth / 2, rect.top + strokeWidth / 2,
                  rect.width - strokeWidth, rect.height - strokeWidth);

                rect.inflate(-strokeWidth, -strokeWidth);
            }

            render.restoreTransform();
        }

        /// <summary>
        /// Shrinks the content rectangle by the stroke width when a frame is visible, removes the
        /// paddings, and renders the inner content.
        /// </summary>
        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            render.beginTransform();

            _applyBorderStyle(render);

            var rect = _getRectangle();

            if (!_ColorUtility._isTransparent(render.fill) || (render.strokeWidth != null && render.strokeWidth.Value > 0))
            {
                double strokeWidth = render.strokeWidth ?? 0;

                rect = _RectangleUtility._inflateRectangle(rect, -strokeWidth, -strokeWidth);
            }

            render.restoreTransform();

            // The clip region covers the rectangle after the stroke inset, but before the paddings
            // are removed.
            var region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height);

            var excludedPaddingsRectangle = _calculateExcludedPaddingsRectangle(rect, _paddings());

            // Off this view's z level, the content is rendered directly without a clipped group.
            if (_zLevel != context._currentZLevel)
            {
                _renderInnerContent(render, excludedPaddingsRectangle, context);
                return;
            }

            render.drawGroup(
                null,
                region,
                null,
                d => _renderInnerContent(d, excludedPaddingsRectangle, context)
              );
        }

        /// <summary>
        /// Publishes whether any layout view has a selection before rendering children, and clears
        /// the flag afterwards.
        /// </summary>
        protected override void _renderInnerContent(IRender render, IRectangle excludedPaddingRectangle, IRenderContext context)
        {
            context.hasSelectionInPlotArea = _hasSelection();

            context._labels = new List<_RectangleShape>();
            context._axisLabels = new List<_RectangleShape>();
            context._legendsLabels = new List<IRectangle>();

            render.beginTransform();

            _applyStyle(render);

            // Drawing order is back legends, then layout views, then front legends, so front
            // legends end up over the plots.
            if (_backLegendLayerView != null)
            {
                _backLegendLayerView._render(render, context);
            }

            foreach (var layoutView in _getLayoutViews())
            {
                layoutView._render(render, context);
            }

            if (_frontLegendLayerView != null)
            {
                _frontLegendLayerView._render(render, context);
            }

            render.restoreTransform();

            context._legendsLabels = new List<IRectangle>();
            context._axisLabels = new List<_RectangleShape>();
            context._labels = new List<_RectangleShape>();

            context.hasSelectionInPlotArea = false;
        }

        /// <summary>
        /// Fill options are applied in this order: the chart-wide style, then the plot area style,
        /// then the plot area background color. The more specific settings therefore come last.
        /// </summary>
        protected override void _applyBackgroundStyle(IRender render)
        {
            base._applyBackgroundStyle(render);

            _OptionUtility._applyFillOption(render, _definition._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _definition._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _definition._plotAreaOption.backgroundColor);
        }

        /// <summary>
        /// Line style options follow the same order as the background: the chart-wide style, then
        /// the plot area style, then the plot area border style.
        /// </summary>
        protected override void _applyBorderStyle(IRender render)
        {
            base._applyBorderStyle(render);

            _OptionUtility._applyLineStyleFromStyleOption(render, _definition._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(render, _definition._plotAreaOption.style);
            _OptionUtility._applyLineStyleOption(render, _definition._plotAreaOption.borderStyle);
        }

        /// <summary>
        /// Returns true as soon as any layout view reports a selection.
        /// </summary>
        protected bool _hasSelection()
        {
            foreach (var v in _getLayoutViews())
            {
                if (v._hasSelection())
                {
                    return true;
                }
            }
            return false;
        }

        protected override string _getClassName()
        {
            return "gcdv-plotarea";
        }

        /// <summary>
        /// Scans panes in order. Within a pane, only plots that expose `ICartesianPlotModel` are
        /// checked, through their first series' x axis category views. The first category view that
        /// contains the point and is an `IShowTrackerViewModel` is returned; if none matches, the
        /// result is null.
        /// </summary>
        public IShowTrackerViewModel _queryRelatedViewModel(double x, double y)
        {
            foreach (var plotPane in plotsPanes)
            {
                IShowTrackerViewModel v = null;
                var point = new Point(x, y);
                foreach (var plot in plotPane.plots)
                {
                    if (v != null)
                    {
                        break;
                    }
                    if (plot.queryInterface("ICartesianPlotModel") != null)
                    {
                        var series = (plot as ICartesianPlotModel).seriesList.get(0);
                        if (series is ICartesianSeriesView)
                        {
                            v = (_findCategoryValueView(((series as ICartesianSeriesView)._getCartesianGroupView()._xAxisView()), point) as IShowTrackerViewModel);
                        }
                    }
                }
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same pane and plot walk as `_queryRelatedViewModel`, but keeps a match only if
        /// the category view is an `IShowTooltipModel`.
        /// </summary>
        public IShowTooltipModel queryRelatedTooltipViewModel(double x, double y)
        {
            foreach (var plotPane in plotsPanes)
            {
                IShowTooltipModel v = null;
                var point = new Point(x, y);
                foreach (var plot in plotPane.plots)
                {
                    if (v != null)
                    {
                        break;
                    }
                    if (plot.queryInterface("ICartesianPlotModel") != null)
                    {
                        var series = (plot as ICartesianPlotModel).seriesList.get(0);
                        if (series is ICartesianSeriesView)
                        {
                            v = (_findCategoryValueView(((series as ICartesianSeriesView)._getCartesianGroupView()._xAxisView()), point) as IShowTooltipModel);
                        }
                    }
                }
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        public ElementType type => ElementType.PlotArea;

        public IViewModel parent => _ownerView;

        /// <summary>
        /// Reads the option with `.Value`, so the plot area option must have a row set; a null row
        /// throws `InvalidOperationException`.
        /// </summary>
        public int row => _definition._plotAreaOption.row.Value;

        /// <summary>
        /// Like `row`, this requires the column option to be set.
        /// </summary>
        public int column => _definition._plotAreaOption.column.Value;

        /// <summary>
        /// A new list is built on each access from the current legend views, with null entries
        /// skipped.
        /// </summary>
        public List<ILegendModel> legends
        {
            get
            {
                var m = new List<ILegendModel>();
                foreach (var v in _getLegendViews())
                {
                    if (v != null)
                    {
                        m.push(v);
                    }
                }
                return m;
            }
        }

        /// <summary>
        /// A new list is built on each access, holding the plot pane views of every layout view in
        /// layout order.
        /// </summary>
        public List<IPlotsPaneModel> plotsPanes
        {
            get
            {
                var m = new List<IPlotsPaneModel>();
                foreach (var v in _getLayoutViews())
                {
                    m.push(v._plotsPaneViews().toArray());
                }
                return m;
            }
        }

        public List<IShape> shapes
        {
            get
            {
                // The single shape covers the whole plot area rectangle. The shape takes center
                // coordinates, so a rectangle at left 10, top 20, size 100×50 gives center 60,45.
                var r = new List<IShape>();
                var rect = _getRectangle();
                // 这里注意不是plotPane的不然show tip会有问题
                r.push(new _RectangleShape(rect.center.x, rect.center.y, rect.width, rect.height));
                return r;
            }
        }

        /// <summary>
        /// The listed interface names resolve to this view; any other name is passed to the base
        /// class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IViewModel":
                case "IModel":
                case "IQueryShowTooltipModel":
                case "IShapeModel":
                case "IPlotAreaModel":
                case "IPlotAreaView":
                    return this;
            }

            return base.queryInterface(name);
        }

        /// <summary>
        /// The legend layers are held in their own fields rather than among the layout views, so
        /// they are disposed here after the base class has been disposed.
        /// </summary>
        public override void dispose()
        {
            base.dispose();

            if (_backLegendLayerView != null)
            {
                _backLegendLayerView.dispose();
            }

            if (_frontLegendLayerView != null)
            {
                _frontLegendLayerView.dispose();
            }
        }
    }
}
