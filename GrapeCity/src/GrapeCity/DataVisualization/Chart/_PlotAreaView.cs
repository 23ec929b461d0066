/*
 * Turns a plot area definition into layout views, places them inside the padded rectangle after
 * the back and front legend layers have claimed their space, and renders them between those two
 * layers. _loadDataSources feeds data to the layout views, then generates plot overlays and builds
 * the legend layers. Until it has run, both legend layers are null and layout uses the whole
 * padded rectangle. _layout runs _layoutData first whenever _isDataDirty is set, and _layoutData
 * also refreshes the legend data models. Per-pass state reaches the children through the render
 * context: label lists, the inner plot area rectangle and the plots margin rectangle are reset
 * before and after each layout or render pass. Hit testing checks the front legends, then the
 * layouts from last to first, then the back legends, and finally the area itself, while tracker
 * and tooltip queries search the x-axis category value views of cartesian plots.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using System.Dynamic;
using GrapeCity.DataVisualization.Chart;



namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Serves both as a view and as its own model: queryInterface answers with this instance for
    /// the plot area, shape, view model and tooltip model interfaces, so callers receive the view
    /// itself rather than a separate model object.
    /// </summary>
    public class _PlotAreaView : _BaseLayoutListView<IDvView>, IPlotAreaView, ILayoutListView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IIdentityView, IDisposable, IQueryShowTrackerViewModel, IQueryShowViewModel<IShowTrackerViewModel>, IViewModel, IModel, IQueryShowTooltipModel, IPlotAreaModel, IShapeModel
    {

        /// <summary>
        /// Lazily computed identity string, filled on the first _id call and reused after that.
        /// </summary>
        private string _identity_content;
        /// <summary>
        /// Legend layer painted behind the layouts; stays null until _buildLegendLayerViews assigns
        /// it, and stays null when the legend layer definition has no back builder, so every use
        /// checks for null.
        /// </summary>
        private ILegendLayerView _backLegendLayerView;
        /// <summary>
        /// Legend layer painted in front of the layouts; it has the same null rules as the back
        /// layer.
        /// </summary>
        private ILegendLayerView _frontLegendLayerView;
        /// <summary>
        /// Backing field for _isDataDirty; while it is true, the next _layout call runs _layoutData
        /// before it lays out geometry.
        /// </summary>
        private bool _m__isDataDirty;
        protected readonly IPlotAreaDefinition _definition;


        /// <summary>
        /// Backing field for _colorIterator, which the constructor creates from the definition's
        /// palette color provider.
        /// </summary>
        private IColorIterator _m__colorIterator;

        public bool _isDataDirty {
            get { return this._m__isDataDirty; }
            set { this._m__isDataDirty = value; }
        }



        /// <summary>
        /// Keeps the definition that every option lookup in this class reads, creates the palette
        /// color iterator and starts with clean data.
        /// </summary>
        public _PlotAreaView(IDvView ownerView, IPlotAreaDefinition definition)
            : base(ownerView)
        {
            _definition = definition;
            _colorIterator = new _ColorIterator(definition._paletteColorProvider);
            _isDataDirty = false;
        }

        /// <summary>
        /// Creates one layout view for each layout definition, in definition order; definitions for
        /// which _createLayoutView returns null are dropped, so the list can be shorter than the
        /// definitions.
        /// </summary>
        protected override List<ILayoutView> _createLayoutViews()
        {
            ILayoutView view;

            List<ILayoutView> result;
            List<ILayoutDefinition> layouts;
            List<ILayoutDefinition>.Enumerator layoutDefinitionEnumerator;
            ILayoutDefinition layout/* ILayoutDefinition */;
            
            result = new List<ILayoutView>();
            layouts = _createLayoutDefinitions();
            layoutDefinitionEnumerator = layouts.GetEnumerator();
            try
            {
                while (layoutDefinitionEnumerator.MoveNext())
                {                    layout = layoutDefinitionEnumerator.Current;
                    view = _createLayoutView(this, layout);
                    // A null view means this definition produces nothing to show, so it is skipped
                    // instead of adding a null entry that later loops would have to check.
                    if (view == null)
                    {                        continue;
                    }
                    result.push((view));
                }
            }            finally
            {                layoutDefinitionEnumerator.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Hashes "plot-area" joined with this view's index among the owner's plot areas; for
        /// example, index 0 hashes "plot-area0". _id caches the result, so a later change of index
        /// does not change the identity.
        /// </summary>
        protected string _createIdentityContent()
        {
            return _Util.HashCode("plot-area" + _getDvView()._indexOfPlotAreaView(this).toString());
        }

        /// <summary>
        /// Layout definitions come from the definition together with its plot options and the plot
        /// area's axis options.
        /// </summary>
        protected List<ILayoutDefinition> _createLayoutDefinitions()
        {
            return _LayoutDefinitionListBuilder.__layoutDefinitionListBuilder._buildLayoutDefinitions(_definition, _definition._plotOptions, _definition._plotAreaOption.axes);
        }

        /// <summary>
        /// Padding comes straight from the plot area option; the base class uses it to shrink the
        /// rectangle before the inner content is laid out.
        /// </summary>
        protected override IPaddingOption _paddings()
        {
            return _definition._plotAreaOption.padding;
        }

        /// <summary>
        /// Returns true as soon as any layout view reports a selection, and false when there are no
        /// layout views.
        /// </summary>
        protected bool _hasSelection()
        {
            {                List<ILayoutView>.Enumerator layoutViewEnumerator = this._getLayoutViews().GetEnumerator();                try
                {
                    while (layoutViewEnumerator.MoveNext())
                    {                        if (layoutViewEnumerator.Current._hasSelection())
                        {
                            return true;
                        }
                    }
                }            finally
                {                    layoutViewEnumerator.Dispose();                }            }            return false;        }

        protected override string _getClassName()
        {
            return "gcdv-plotarea";
        }

        /// <summary>
        /// The data layout must be current before geometry is computed, so a dirty flag triggers
        /// _layoutData first; this method does not clear the flag.
        /// </summary>
        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            if (_isDataDirty)
            {
                _layoutData();
            }
            base._layout(render, rectangle, context);
        }

        /// <summary>
        /// Lays out the legend layers and layout views inside the padded rectangle, and publishes
        /// per-pass data in the context while the children are laid out.
        /// </summary>
        protected override void _layoutInnerContent(IRender render, IRectangle excludedPaddingsRectangle, IRenderContext context)
        {
            IMarginOption plotsMargin = null;
            IRectangle backLegendRectangle = null;
            IRectangle innerPlotAreaRectangle = null;
            IRectangle frontLegendRectangle = null;

            // The render state is saved so that the plot area's style and text style apply only
            // during this pass and are restored at the end.
            render.beginTransform();
            _applyStyle(render);
            // The label lists start empty, so the children in this pass see only the shapes added
            // during this pass.
            context._labels = new List<_RectangleShape>();
            context._axisLabels = new List<_RectangleShape>();
            context._legendsLabels = new List<IRectangle>();
            context._innerPlotAreaRect = null;

            // The rectangle is cloned so that clamping it below does not change the rectangle the
            // caller owns.
            excludedPaddingsRectangle = excludedPaddingsRectangle.clone();

            // When the paddings are larger than the available space, width or height goes
            // negative; it is clamped to zero so that later size math never works with negative
            // sizes.
            if (excludedPaddingsRectangle.width < 0)
            {
                excludedPaddingsRectangle.width = 0;
            }

            if (excludedPaddingsRectangle.height < 0)
            {
                excludedPaddingsRectangle.height = 0;
            }

            plotsMargin = _definition._plotAreaOption.plotsMargin;
            context._plotsMarginRectangle = null;

            // Margin values are fractions of the padded size. For example, with width 400, left
            // 0.1 and right 0.05, left moves by 40 and width becomes 400 - 60 = 340. The result is
            // stored in the context for the children; it is not used to size the inner rectangle
            // here.
            if (plotsMargin != null)
            {
                IRectangle marginRect = excludedPaddingsRectangle.clone();
                double marginOriginWidth = marginRect.width;
                double marginOriginHeight = marginRect.height;

                marginRect.left += plotsMargin.left * marginOriginWidth;
                marginRect.width -= (plotsMargin.left * marginOriginWidth + plotsMargin.right * marginOriginWidth);
                marginRect.top += plotsMargin.top * marginOriginHeight;
                marginRect.height -= (plotsMargin.top * marginOriginHeight + plotsMargin.bottom * marginOriginHeight);
                context._plotsMarginRectangle = marginRect;
            }

            // Each legend layer lays itself out in the padded rectangle and returns the space it
            // leaves for the plots; without a layer, the whole padded rectangle is left.
            backLegendRectangle = _backLegendLayerView != null ? _backLegendLayerView._layout(render, excludedPaddingsRectangle, context) : excludedPaddingsRectangle;

            frontLegendRectangle = _frontLegendLayerView != null ? _frontLegendLayerView._layout(render, excludedPaddingsRectangle, context) : excludedPaddingsRectangle;

            // The plots get only the area that both legend layers leave free. The intersection can
            // come out with a negative size, so it is clamped to zero below.
            innerPlotAreaRectangle = _RectangleUtility._intersectionOfRectangle(backLegendRectangle, frontLegendRectangle);

            if (innerPlotAreaRectangle.width < 0)
            {
                innerPlotAreaRectangle.width = 0;
            }

            if (innerPlotAreaRectangle.height < 0)
            {
                innerPlotAreaRectangle.height = 0;
            }

            // A clone is published so that children can read the inner rectangle without sharing
            // the instance passed to them as their layout bounds.
            context._innerPlotAreaRect = innerPlotAreaRectangle.clone();

            // Every layout view gets the same inner rectangle; any further division of that space
            // is left to the layout views.
            foreach (ILayoutView v in _getLayoutViews())
            {
                v._layout(render, innerPlotAreaRectangle, context);
            }

            // The per-pass context state is cleared so that later views laid out with the same
            // context do not see this plot area's labels or rectangles.
            context._innerPlotAreaRect = null;
            context._legendsLabels = new List<IRectangle>();
            context._axisLabels = new List<_RectangleShape>();
            context._labels = new List<_RectangleShape>();
            context._plotsMarginRectangle = null;

            render.restoreTransform();
        }

        /// <summary>
        /// Draws the background and border. The rectangle is inset by half the stroke width so the
        /// stroke stays inside the view's bounds; for example, a rectangle of 0,0,100,50 with
        /// stroke 2 draws at 1,1,98,48. Nothing is drawn when the fill is transparent and the
        /// stroke width is zero.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            double? strokeWidth;
            double halfStrokeWidth;

            render.beginTransform();
            _applyBorderStyle(render);
            _applyBackgroundStyle(render);

            IRectangle rect = _getRectangle().clone();

            strokeWidth = render.strokeWidth ?? 0;
            if (!_ColorUtility._isTransparent(render.fill) || (strokeWidth != null && (double)strokeWidth > 0))
            {
                halfStrokeWidth = (double)strokeWidth / 2;
                render.drawRect(rect.left + halfStrokeWidth, rect.top + halfStrokeWidth, rect.width - (double)strokeWidth, rect.height - (double)strokeWidth, null, null);
                rect.inflate(-strokeWidth.Value, -strokeWidth.Value);
            }

            render.restoreTransform();
        }

        /// <summary>
        /// Computes the content area with the same condition as _drawView, shrinking the rectangle
        /// by the stroke width, then builds a region from it and clips the inner content to that
        /// region.
        /// </summary>
        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            render.beginTransform();
            _applyBorderStyle(render);
            IRectangle rect = _getRectangle();

            // The border style is applied only so that strokeWidth and fill can be read here; the
            // render state is restored right after.
            double? strokeWidth = render.strokeWidth ?? 0;
            if (!_ColorUtility._isTransparent(render.fill) || (strokeWidth != null && (double)strokeWidth > 0))
            {
                rect = _RectangleUtility._inflateRectangle(rect, -strokeWidth.Value, -strokeWidth.Value);
            }

            render.restoreTransform();

            IRegion region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height);

            // Padding is removed after the stroke inset, so children start inside both the border
            // and the padding.
            IRectangle excludedPaddingsRectangle = _calculateExcludedPaddingsRectangle(rect, _paddings());

            // When this view is not on the z level being rendered, its content is drawn directly
            // without the clipped group, so children on the current level can still render.
            if (_zLevel != context._currentZLevel)
            {
                _renderInnerContent(render, excludedPaddingsRectangle, context);
                return;
            }

            // The group callback receives the group's own render, and the inner content must draw
            // through it for the clip region to apply.
            render.drawGroup(null, region, null, new CallbackGroupContentDraw(groupRender => _renderInnerContent(groupRender, excludedPaddingsRectangle, context)));
        }
        /// <summary>
        /// Draws the back legends, then the layouts, then the front legends, so front legends paint
        /// over the plots; hit testing checks them in the opposite order.
        /// </summary>
        protected override void _renderInnerContent(IRender render, IRectangle excludedPaddingRectangle, IRenderContext context)
        {


            // The selection flag is computed once per pass and published in the context, so
            // children read it during this render; it is reset to false at the end.
            context.hasSelectionInPlotArea = _hasSelection();
            context._labels = new List<_RectangleShape>();
            context._axisLabels = new List<_RectangleShape>();
            context._legendsLabels = new List<IRectangle>();
            render.beginTransform();
            _applyStyle(render);

            if (_backLegendLayerView != null)
            {
                _backLegendLayerView._render(render, context);
            }

            foreach (ILayoutView layout in _getLayoutViews())
            {
                layout._render(render, context);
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
        /// The general style option is applied before the text style option, both from the plot
        /// area option.
        /// </summary>
        protected void _applyStyle(IRender render)
        {
            _OptionUtility._applyStyleOption(render, _definition._plotAreaOption.style);
            _OptionUtility._applyTextStyleOption(render, _definition._plotAreaOption.textStyle);
        }

        /// <summary>
        /// The fills are applied one after another (base, chart config style, plot area style, plot
        /// area backgroundColor), so whatever a later call sets replaces what an earlier one set.
        /// </summary>
        protected override void _applyBackgroundStyle(IRender render)
        {
            base._applyBackgroundStyle(render);
            _OptionUtility._applyFillOption(render, _definition._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _definition._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _definition._plotAreaOption.backgroundColor);
        }

        /// <summary>
        /// Border styling uses the same layering: base, chart config style, plot area style, then
        /// the plot area's own border style.
        /// </summary>
        protected override void _applyBorderStyle(IRender render)
        {
            base._applyBorderStyle(render);
            _OptionUtility._applyLineStyleFromStyleOption(render, _definition._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(render, _definition._plotAreaOption.style);
            _OptionUtility._applyLineStyleOption(render, _definition._plotAreaOption.borderStyle);
        }

        /// <summary>
        /// Returns the first category value view on the axis that contains the point, or null when
        /// the axis is null or no view contains the point.
        /// </summary>
        private IViewModel _findCategoryValueView(IAxisView axisView, IPoint point)
        {
            ICategoryValueView categoryValueView = null;

            if (axisView != null)
            {
                List<ICategoryValueView>.Enumerator categoryValueViewEnumerator = axisView._categoryValueViews().GetEnumerator();
                try
                {
                    while (categoryValueViewEnumerator.MoveNext())
                    {
                        categoryValueView = categoryValueViewEnumerator.Current;
                        if (categoryValueView.contains(point))
                        {
                            return categoryValueView;
                        }
                    }
                }                finally
                {
                    categoryValueViewEnumerator.Dispose();
                }
            }

            return null;
        }
        /// <summary>
        /// Has every plot view gathered from all layout views generate its overlays.
        /// </summary>
        private void _generatePlotOverlays() {
            List<IPlotView>.Enumerator plotViewEnumerator = this._getPlotViews().GetEnumerator();try
            {
                while (plotViewEnumerator.MoveNext()) {
                    plotViewEnumerator.Current._generateOverlays();
                }
            }
            finally
            {
                plotViewEnumerator.Dispose();
            }
        }
        /// <summary>
        /// Picks the legend layer definition from the plot area's plugin options. One list of
        /// legend views is built and handed to both the back and the front layer builders. A layer
        /// whose builder is null keeps its current value.
        /// </summary>
        private void _buildLegendLayerViews() {
            List<IConfigPluginOption> plugins = this._definition._plotAreaOption.plugins;
            PluginCollection pluginCollection = this._definition._pluginCollection;
            ILegendLayerDefinition legendLayerDefinition = _BuildInLegendLayerDefinitionBuilderCollection._buildInLegendLayerDefinitionBuilders()._legendLayerDefinition(plugins, pluginCollection);
            List<ILegendView> legendViews = new _LegendViewsBuilder(legendLayerDefinition._getLegendViewBuilder()).build(this);
            if (legendLayerDefinition._backLegendLayerViewBuilder != null) {
                this._backLegendLayerView = legendLayerDefinition._backLegendLayerViewBuilder._buildLegendLayerView(this, legendViews);
            }
            if (legendLayerDefinition._frontLegendLayerViewBuilder != null) {
                this._frontLegendLayerView = legendLayerDefinition._frontLegendLayerViewBuilder._buildLegendLayerView(this, legendViews);
            }
        }

        /// <summary>
        /// Palette color iterator; its private setter is used only by the constructor.
        /// </summary>
        public IColorIterator _colorIterator {
            get { return this._m__colorIterator;}private set { this._m__colorIterator = value;
            }
        }

        public IPlotAreaDefinition _getDefinition() {
            return this._definition;
        }

        public IDvView _getDvView() {
            return this._ownerView;
        }

        /// <summary>
        /// Flattens the plot views found under every layout view into a new list on each call, so
        /// changing the result does not affect the view tree.
        /// </summary>
        public List<IPlotView> _getPlotViews() {
            List<IPlotView> plotViews = new List<IPlotView>();
            {
                List<ILayoutView>.Enumerator layoutViewEnumerator = this._getLayoutViews().GetEnumerator();try
                {
                    while (layoutViewEnumerator.MoveNext()) {
                        ILayoutView v = layoutViewEnumerator.Current;
                        // push with an array appends each of its elements, so the list stays flat
                        // instead of holding nested arrays.
                        plotViews.push(v._findAllPlotViews().toArray());
                    }
                }
                finally
                {
                    layoutViewEnumerator.Dispose();
                }
            }

            return plotViews;
        }

        /// <summary>
        /// Back layer legends come first, then front layer legends; a missing layer adds nothing.
        /// </summary>
        public List<ILegendView> _getLegendViews() {
            List<ILegendView> legendViews = new List<ILegendView>();
            if (this._backLegendLayerView != null) {
                legendViews.push(this._backLegendLayerView._getLegendViews().toArray());
            }
            if (this._frontLegendLayerView != null) {
                legendViews.push(this._frontLegendLayerView._getLegendViews().toArray());
            }
            return legendViews;
        }

        /// <summary>
        /// Only layout views that implement ILoadDataSource receive data. Overlays are generated
        /// and legend layers are built afterwards, so both work from the freshly loaded plot data.
        /// </summary>
        public void _loadDataSources(IDataSourceDictionary dataSources) {
            {
                List<ILayoutView>.Enumerator layoutViewEnumerator = this._getLayoutViews().GetEnumerator();try
                {
                    while (layoutViewEnumerator.MoveNext()) {
                        ILayoutView layoutView = layoutViewEnumerator.Current;
                        if (layoutView as ILoadDataSource != null) {
                            (layoutView as ILoadDataSource)._loadDataSources(dataSources);
                        }
                    }
                }
                finally
                {
                    layoutViewEnumerator.Dispose();
                }
            }

            this._generatePlotOverlays();
            this._buildLegendLayerViews();
        }

        /// <summary>
        /// Every layout view recomputes its data layout first, and then the legend data models are
        /// refreshed from this plot area.
        /// </summary>
        public override void _layoutData() {
            {
                List<ILayoutView>.Enumerator layoutViewEnumerator = this._getLayoutViews().GetEnumerator();
                try
                {
                    while (layoutViewEnumerator.MoveNext()) {
                        layoutViewEnumerator.Current._layoutData();
                    }
                }
                finally
                {
                    layoutViewEnumerator.Dispose();
                }
            }

            this._refreshLegendDataModels();
        }

        /// <summary>
        /// Each legend's data model refreshes against this plot area.
        /// </summary>
        private void _refreshLegendDataModels() {
            this._getLegendViews().forEach(new Action<ILegendView>(legendView => {
                legendView._getDataModel()._refresh(this);
          }));
        }

        public override IPlotAreaView _getPlotAreaView() {
            return this;
        }

        /// <summary>
        /// The identity is created only once and then served from the cache.
        /// </summary>
        public override string _id()
        {
            if (this._identity_content == null)
            {
                this._identity_content = this._createIdentityContent();
            }

            return this._identity_content;
        }

        /// <summary>
        /// Returns base results when the view has no rectangle yet, or when it is on the current z
        /// level and the point lies outside it. Otherwise it checks the front legends, then the
        /// layouts from last to first, then the back legends. A plot area hit is reported only on
        /// its own z level and only when any given prediction accepts it.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            
            HitTestResult result = null;
            IRectangle plotAreaRectangle = this._getRectangle();
            if (plotAreaRectangle == null)
            {
                return base._hitTest(point, currentZLevel, prediction);
            }

            if (this._zLevel == currentZLevel && !plotAreaRectangle.contains(point))
            {
                return base._hitTest(point, currentZLevel, prediction);
            }

            if (this._frontLegendLayerView != null)
            {
                result = this._frontLegendLayerView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }

            // slice copies the list so that reverse does not reorder the view's own layout list;
            // the reversed order tests the layout drawn last first.
            List<ILayoutView>.Enumerator layoutViewsReverse = this._getLayoutViews().slice().reverse().GetEnumerator();
            try
            {
                while (layoutViewsReverse.MoveNext())
                {
                    ILayoutView layoutView = layoutViewsReverse.Current;
                    result = layoutView != null ? layoutView._hitTest(point, currentZLevel, prediction) : null;
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            finally
            {
                layoutViewsReverse.Dispose();
            }

            if (this._backLegendLayerView != null)
            {
                result = this._backLegendLayerView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }

            // When the children found nothing and this view is on another z level, the area itself
            // does not count as a hit.
            if (this._zLevel != currentZLevel)
            {
                return base._hitTest(point, currentZLevel, prediction);
            }

            // When nothing inside matched, the point hits the plot area background.
            result = new HitTestResult(point, this, this, ElementType.PlotArea, null);

            if (prediction == null)
            {
                return result;
            }

            return prediction.predicate(result) ? result : null;
        }

        /// <summary>
        /// Disposes the base first, then each legend layer that exists.
        /// </summary>
        public override void dispose()
        {
            base.dispose();

            if (this._backLegendLayerView != null)
            {
                this._backLegendLayerView.dispose();
            }

            if (this._frontLegendLayerView != null)
            {
                this._frontLegendLayerView.dispose();
            }
        }

        /// <summary>
        /// Searches each plots pane and each plot that answers ICartesianPlotModel. Only the first
        /// series of each plot is used, and only when it is also an ICartesianSeriesView. Its
        /// group's x axis is searched for a category view containing the point, and the first match
        /// that casts to IShowTrackerViewModel is returned; otherwise the result is null.
        /// </summary>
        public IShowTrackerViewModel _queryRelatedViewModel(double x, double y) {

            IShowTrackerViewModel result = null;
            Point p = new Point(x, y);
            List<IPlotsPaneModel>.Enumerator plotsPaneEnumerator = this.plotsPanes.GetEnumerator();try
            {
                while (plotsPaneEnumerator.MoveNext()) {
                    IPlotsPaneModel plotsPane = plotsPaneEnumerator.Current;
                    List<IPlotModel>.Enumerator plotEnumerator = plotsPane.plots.GetEnumerator();
                    try
                    {
                        while (plotEnumerator.MoveNext()) {
                            IPlotModel plot = plotEnumerator.Current;
                            if (plot.queryInterface("ICartesianPlotModel") != null) {
                                ICartesianSeriesModel cartesianSeries = (plot as ICartesianPlotModel).seriesList.get(0);
                                if (cartesianSeries as ICartesianSeriesView != null) {
                                    result = this._findCategoryValueView(((cartesianSeries as ICartesianSeriesView)._getCartesianGroupView()._xAxisView()), p) as
                                     IShowTrackerViewModel;
                                    if (result != null) {
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        plotEnumerator.Dispose();
                    }
                }
            }
            finally
            {
                plotsPaneEnumerator.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Works the same way as _queryRelatedViewModel but casts the found category view to
        /// IShowTooltipModel; a match that does not cast gives null, and the search moves on.
        /// </summary>
        public IShowTooltipModel queryRelatedTooltipViewModel(double x, double y) {

            IShowTooltipModel result = null;
            IPoint p = new Point(x, y);
            List<IPlotsPaneModel>.Enumerator plotsPaneEnumerator = this.plotsPanes.GetEnumerator();
            try
            {
                while (plotsPaneEnumerator.MoveNext())
                {
                    IPlotsPaneModel plotsPane = plotsPaneEnumerator.Current;
                    List<IPlotModel>.Enumerator plotEnumerator = plotsPane.plots.GetEnumerator();
                    try
                    {
                        while (plotEnumerator.MoveNext()) {
                            IPlotModel plot = plotEnumerator.Current;
                            if (plot.queryInterface("ICartesianPlotModel") != null) {
                                ICartesianSeriesModel cartesianSeries = (plot as ICartesianPlotModel).seriesList.get(0);
                                if (cartesianSeries as ICartesianSeriesView != null) {
                                    result = this._findCategoryValueView(((cartesianSeries as ICartesianSeriesView)._getCartesianGroupView()._xAxisView()), p) as
                                     IShowTooltipModel;
                                    if (result != null) {
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        plotEnumerator.Dispose();
                    }
                }
            }
            finally
            {
                plotsPaneEnumerator.Dispose();
            }

            return result;
        }

        public ElementType ElementKind {
            get {
                
                return ElementType.PlotArea;
            }
        }

        public IViewModel parent {
            get {
                return this._ownerView;
            }
        }

        /// <summary>
        /// The option value is cast to int, which drops any fractional part; for example, 1.7
        /// becomes 1.
        /// </summary>
        public int row {
            get {
                return (int)(this._definition._plotAreaOption.row);
            }
        }

        /// <summary>
        /// Column is converted the same way as row.
        /// </summary>
        public int column {
            get {
                return (int)(this._definition._plotAreaOption.column);
            }
        }

        /// <summary>
        /// Exposes the non-null legend views of both layers as legend models, in the order back
        /// then front.
        /// </summary>
        public List<ILegendModel> legends {
            get {
                List<ILegendModel> legendModels = new List<ILegendModel>();
                {
                    List<ILegendView>.Enumerator legendViewEnumerator = this._getLegendViews().GetEnumerator();try
                    {
                        ILegendView legend;
                        while (legendViewEnumerator.MoveNext()) {
                            legend = legendViewEnumerator.Current;
                            if (legend != null) {
                                legendModels.push(legend);
                            }
                        }
                    }
                    finally
                    {
                        legendViewEnumerator.Dispose();
                    }
                }

                return legendModels;
            }
        }

        /// <summary>
        /// Collects the plots pane views of all layout views into one new list in layout order;
        /// both query methods iterate over this list.
        /// </summary>
        public List<IPlotsPaneModel> plotsPanes {
            get {
                List<IPlotsPaneModel> plotsPanes = new List<IPlotsPaneModel>();
                {
                    List<ILayoutView>.Enumerator layoutViewEnumerator = this._getLayoutViews().GetEnumerator();
                    try
                    {
                        while (layoutViewEnumerator.MoveNext())
                        {
                            ILayoutView v = layoutViewEnumerator.Current;
                            plotsPanes.push(v._plotsPaneViews().toArray());
                        }
                    }
                    finally
                    {
                        layoutViewEnumerator.Dispose();
                    }
                }

                return plotsPanes;
            }
        }

        /// <summary>
        /// Describes the plot area as a single rectangle shape built from the current rectangle's
        /// center, width and height.
        /// </summary>
        public List<IShape> shapes {
            get {
                List<IShape> shapes = new List<IShape>();
                IRectangle rect = this._getRectangle();
                shapes.push(new _RectangleShape(rect.center.x, rect.center.y, rect.width, rect.height, 0));
                return shapes;
            }
        }

        /// <summary>
        /// The listed interface names resolve to this instance; all other names go to the base
        /// class.
        /// </summary>
        public override IQueryInterface queryInterface(string name) {
            switch (name) {
                case "IPlotAreaView":
                case "IShapeModel":
                case "IViewModel":
                case "IModel":
                case "IQueryShowTooltipModel":
                case "IPlotAreaModel":
                    return this;
            }
            return base.queryInterface(name);
        }
    }
}
