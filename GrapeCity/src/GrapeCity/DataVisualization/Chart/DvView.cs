/*
 * Builds and drives the top-level chart view from a definition: an optional header, an optional
 * footer and a list of plot area views, while also serving as the view model for them. Work runs
 * in two passes. `_layout` stores the bounds, removes border and padding, puts the header at the
 * top and the footer at the bottom, then hands the rest to `_PlotAreaLayout`. `_render` later
 * draws the border and background and asks each child to draw in the place it got during layout.
 * `_layout` must therefore run before `_render` or `_hitTest` can use current bounds.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class DvView : IDvView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IDisposable, IViewModel, IModel, IDvModel
    {
        #region fields and constructor

        /// <summary>
        /// Cache filled on first call to `_getDefaultStyle`; `_applyStyle` passes it through
        /// `_StyleCloneMaker` before applying it.
        /// </summary>
        IStyle _defaultStyle;
        /// <summary>
        /// Replaced by `_updateRectangle` on each layout and read by `_render`, `_drawView` and
        /// `_hitTest`.
        /// </summary>
        IRectangle _rectangle = GrapeCity.DataVisualization.Chart.Rect.ReadOnlyRect;
        /// <summary>
        /// Created on demand by `_widgetLayer()`; when present it is rendered after the header,
        /// footer and plot areas.
        /// </summary>
        _WidgetLayer _widgetLayer0;
        protected readonly IDvDefinition _definition;
        protected readonly IHeaderView _headerView;
        protected readonly IFooterView _footerView;
        /// <summary>
        /// Filled once in the constructor; its order decides layout input, render order and the
        /// reverse order used in hit testing.
        /// </summary>
        protected readonly List<IPlotAreaView> _plotAreaViews;

        public DvView(IDvDefinition dvDefinition, IHeaderViewBuilderCallback headerViewBuilderCallback, IFooterViewBuilderCallback footerViewBuilderCallback)
        {
            _visible = true;
            _definition = dvDefinition;
            // Header and footer builders receive this view before `_plotAreaViews` is assigned, so
            // plot areas are not yet available to them.
            _headerView = _buildHeaderView(_definition._dvConfigOption, headerViewBuilderCallback);
            _footerView = _buildFooterView(_definition._dvConfigOption, footerViewBuilderCallback);
            _plotAreaViews = _buildPlotAreaViews(_definition._dvConfigOption.plotAreas, _definition._plotOptions);
        }

        #endregion

        /// <summary>
        /// Built once, then reused. With no fill and a zero stroke width, the default draws no
        /// border or background.
        /// </summary>
        public IStyle _getDefaultStyle()
        {
            if (_defaultStyle == null)
            {
                _defaultStyle = _StyleUtility._buildStyle();
                _defaultStyle.fill = new _CssColor("none");
                _defaultStyle.stroke = new _CssColor("#666666");
                _defaultStyle.strokeWidth = 0;
                _defaultStyle.fontFamily = null;
                _defaultStyle.fontSize = "14";
                _defaultStyle.textFill = "#666666";
            }
            return _defaultStyle;
        }

        /// <summary>
        /// Only plot areas take part in data layout; the header and footer have no data to lay out.
        /// </summary>
        public void _layoutData()
        {
            foreach (var plotAreaView in _plotAreaViews)
            {
                plotAreaView._layoutData();
            }
        }

        /// <summary>
        /// Stores a clone of the given bounds; the border and inner layout steps that follow read
        /// it back through `_getRectangle`.
        /// </summary>
        public void _updateRectangle(IRectangle rectangle)
        {
            _rectangle = rectangle.clone();
        }

        protected GrapeCity.DataVisualization.Options.IPaddingOption _paddings()
        {
            return _definition._dvConfigOption.padding;
        }

        /// <summary>
        /// Border style is applied inside a transform scope only to read its stroke width for the
        /// inner rectangle. The state is restored before inner layout, so children start from the
        /// outer render state. Measurement uses the stored rectangle, which `_layout` has just set.
        /// </summary>
        protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            _applyBorderStyle(render);
            var innerRect = _calculateInnerRectangle(render, _getRectangle());
            render.restoreTransform();
            _layoutInnerContent(render, innerRect, context);
        }

        /// <summary>
        /// Render counterpart of `_layoutContent`. It must shrink the rectangle by the same stroke
        /// and padding, so the children's rectangles from layout line up with the drawn border.
        /// </summary>
        protected void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            _applyBorderStyle(render);
            _applyBackgroundStyle(render);
            var rectangle = _getRectangle().clone();

            // Drawn only when the border has a visible fill or a positive stroke. A stroke width
            // that is not set counts as zero.
            if (!_ColorUtility._isTransparent(render.fill) || (render.strokeWidth.HasValue && render.strokeWidth > 0))
            {
                // The stroke is centred on the rectangle edge, so it is inset by half its width to
                // keep it inside. For example, a 200x100 rect at 0,0 with stroke 2 draws at 1,1
                // with size 198x98.
                double strokeWidth = render.strokeWidth ?? 0;
                // The border is only drawn on this view's z level, but the inset below still runs
                // on every level so inner content keeps the same position.
                if (_zLevel == context._currentZLevel)
                {
                    render.drawRect(rectangle.left + strokeWidth / 2, rectangle.top + strokeWidth / 2, rectangle.width - strokeWidth, rectangle.height - strokeWidth, null, null);
                }
                rectangle.inflate(-strokeWidth, -strokeWidth);
            }

            render.restoreTransform();
            var padding = _paddings();
            if (padding != null)
            {
                // Padding is removed on each side. For example, left and right padding of 10 on a
                // width of 200 gives left+10 and width 180.
                rectangle = new Rect(rectangle.left + padding.left.value, rectangle.top + padding.top.value, rectangle.width - padding.left.value - padding.right.value, rectangle.height - padding.top.value - padding.bottom.value);
            }
            _renderInnerContent(render, rectangle, context);
        }

        /// <summary>
        /// Lays out the header, the footer, then the plot areas in the space left over. Header and
        /// footer label lists in the context are emptied before and after, so this pass starts from
        /// none and leaves none behind.
        /// </summary>
        protected void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            context._headerLabels = new List<IRectangle>();
            context._footerLabels = new List<IRectangle>();
            render.beginTransform();
            _applyStyle(render);
            // Works on a copy. Negative sizes, for example when padding exceeds the available
            // width, are clamped to zero so children never measure against a negative size.
            rectangle = rectangle.clone();
            if (rectangle.width < 0)
            {
                rectangle.width = 0;
            }
            if (rectangle.height < 0)
            {
                rectangle.height = 0;
            }
            var remainingRect = rectangle.clone();

            if (_headerView != null)
            {
                // The header is measured against the whole inner rectangle, then centred
                // horizontally. For example, a remaining width of 400 and a header width of 120
                // gives left+140.
                var headerMetrics = _headerView._measure(render, new Size(rectangle.width, rectangle.height));
                var headerRect = new Rect(remainingRect.left + (remainingRect.width - headerMetrics.Size.width) / 2, remainingRect.top, headerMetrics.Size.width, headerMetrics.Size.height);
                _headerView._layout(render, headerRect, context);
                // The header height is taken off the top, so the footer and plot areas start below
                // it.
                remainingRect.top += headerRect.height;
                remainingRect.height -= headerRect.height;
            }

            if (_footerView != null)
            {
                // Starts from the space below the header, but is measured against the full inner
                // rectangle like the header.
                var footerRect = remainingRect.clone();
                var footerMetrics = _footerView._measure(render, new Size(rectangle.width, rectangle.height));
                var footerWidth = _definition._dvConfigOption.footer.width;
                var footerWidthResult = footerRect.width;
                if (footerWidth != null)
                {
                    // Pixel is an absolute width and Percentage multiplies the value by the
                    // available width (0.5 of 400 is 200). Enum Auto uses the measured width. Any
                    // other case keeps the full width.
                    switch (footerWidth.type)
                    {
                        case GrapeCity.DataVisualization.Options.ValueOptionType.Pixel:
                            footerWidthResult = footerWidth.value;
                            break;

                        case GrapeCity.DataVisualization.Options.ValueOptionType.Percentage:
                            footerWidthResult = footerWidth.value * footerRect.width;
                            break;

                        case GrapeCity.DataVisualization.Options.ValueOptionType.Enum:
                            if (_NativeExtension._equalWithEnum(footerWidth.value, GrapeCity.DataVisualization.Options.HeaderFooterWidthOptionType.Auto))
                            {
                                footerWidthResult = footerMetrics.Size.width;
                            }
                            break;
                    }
                }
                // The footer width is only ever narrowed, and the footer is then centred. For
                // example, a 300 footer in 500 of space moves right by 100.
                if (footerWidthResult < footerRect.width)
                {
                    footerRect.left += (footerRect.width - footerWidthResult) / 2;
                    footerRect.width = footerWidthResult;
                }

                var footerHeight = _definition._dvConfigOption.footer.height;
                var footerMaxHeight = _definition._dvConfigOption.footer.maxHeight;
                // When maxHeight is set, height is ignored; maxHeight only caps the measured
                // height. A Percentage is relative to the full inner height. Any other type leaves
                // the cap at double.MaxValue, so there is no cap.
                if (footerMaxHeight != null)
                {
                    var maxHeight = double.MaxValue;
                    if (footerMaxHeight.type == GrapeCity.DataVisualization.Options.ValueOptionType.Percentage)
                    {
                        maxHeight = footerMaxHeight.value * rectangle.height;
                    }
                    else if (footerMaxHeight.type == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                    {
                        maxHeight = footerMaxHeight.value;
                    }
                    if (footerMetrics.Size.height > maxHeight)
                    {
                        footerMetrics.Size.height = maxHeight;
                    }
                }
                else if (footerHeight != null)
                {
                    if (footerHeight.type == GrapeCity.DataVisualization.Options.ValueOptionType.Percentage)
                    {
                        footerMetrics.Size.height = footerHeight.value * rectangle.height;
                    }
                    else if (footerHeight.type == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                    {
                        footerMetrics.Size.height = footerHeight.value;
                    }
                }
                // Whatever the options say, the footer never takes more than what is left below
                // the header.
                if (footerMetrics.Size.height > remainingRect.height)
                {
                    footerMetrics.Size.height = remainingRect.height;
                }
                // The footer is anchored to the bottom of the remaining space. Only its height is
                // taken off; the top stays below the header.
                _footerView._layout(render, new Rect(footerRect.left, remainingRect.bottom - footerMetrics.Size.height, footerRect.width, footerMetrics.Size.height), context);
                remainingRect.height -= footerMetrics.Size.height;
            }

            var plotAreaLayout = new _PlotAreaLayout(_definition._dvConfigOption.plotAreaLayout);
            // `_analyse` receives the views and the space between header and footer; each view is
            // then laid out with its own `_getRectangle()`.
            plotAreaLayout._analyse(_plotAreaViews, remainingRect);

            foreach (var plotAreaView in _plotAreaViews)
            {
                plotAreaView._layout(render, plotAreaView._getRectangle(), context);
            }
            render.restoreTransform();
            context._footerLabels = new List<IRectangle>();
            context._headerLabels = new List<IRectangle>();
        }

        /// <summary>
        /// Draws the header, the footer, then the plot areas in build order, under the view's base
        /// style. The widget layer is drawn last, after the transform is restored, so it is not
        /// under that style scope.
        /// </summary>
        protected void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            context._headerLabels = new List<IRectangle>();
            context._footerLabels = new List<IRectangle>();
            render.beginTransform();
            _applyStyle(render);
            if (_headerView != null)
            {
                _headerView._render(render, context);
            }
            if (_footerView != null)
            {
                _footerView._render(render, context);
            }
            foreach (var plotAreaView in _plotAreaViews)
            {
                plotAreaView._render(render, context);
            }
            render.restoreTransform();
            context._footerLabels = new List<IRectangle>();
            context._headerLabels = new List<IRectangle>();
            if (_widgetLayer0 != null)
            {
                _widgetLayer0.render(render);
            }
        }

        /// <summary>
        /// Layers styles so later ones override earlier: the built-in default first, then the
        /// config style, then the config text style.
        /// </summary>
        protected void _applyStyle(IRender render)
        {
            var defaultStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(_getDefaultStyle());
            _StyleUtility._applyAllStyle(render, defaultStyle);
            _OptionUtility._applyStyleOption(render, _definition._dvConfigOption.style);
            _OptionUtility._applyTextStyleOption(render, _definition._dvConfigOption.textStyle);
        }

        /// <summary>
        /// Border values are layered as well: the default border first, then line values from the
        /// general style, then `borderStyle`, which wins.
        /// </summary>
        protected void _applyBorderStyle(IRender render)
        {
            _StyleUtility._applyStyle(render, _ViewUtility._defaultBorderStyle());
            _OptionUtility._applyLineStyleFromStyleOption(render, _definition._dvConfigOption.style);
            _OptionUtility._applyLineStyleOption(render, _definition._dvConfigOption.borderStyle);
        }

        protected void _applyBackgroundStyle(IRender render)
        {
            // Fill is reset to none first, so there is no background unless configured. The
            // top-level `backgroundColor` is applied last and so overrides
            // `style.backgroundColor`.
            _StyleUtility._applyFill(render, _CssColor.NoneColor());
            _OptionUtility._applyFillOption(render, _definition._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _definition._dvConfigOption.backgroundColor);
        }

        /// <summary>
        /// Inner area used during layout: the stroke is removed only when the width is set and
        /// positive, then padding is removed, matching `_drawView`.
        /// </summary>
        protected IRectangle _calculateInnerRectangle(IRender render, IRectangle rectangle)
        {
            var result = rectangle.clone();
            if (render.strokeWidth.HasValue && render.strokeWidth > 0)
            {
                double strokeWidth = render.strokeWidth.Value;
                result.inflate(-strokeWidth, -strokeWidth);
            }
            var padding = _paddings();
            if (padding != null)
            {
                result = new Rect(result.left + padding.left.value, result.top + padding.top.value, result.width - padding.left.value - padding.right.value, result.height - padding.top.value - padding.bottom.value);
            }
            return result;
        }

        private IHeaderView _buildHeaderView(GrapeCity.DataVisualization.Options.IConfigOption option, IHeaderViewBuilderCallback callback)
        {
            // With a missing or empty title there is no header at all, and no space is reserved
            // for it in layout.
            if (option.header == null || option.header.title == null || option.header.title.Length <= 0)
            {
                return null;
            }
            // A supplied callback fully replaces the built-in `_HeaderView`.
            if (callback != null)
            {
                return callback(this, option.header);
            }
            return new _HeaderView(this, option.header);
        }

        private IFooterView _buildFooterView(GrapeCity.DataVisualization.Options.IConfigOption option, IFooterViewBuilderCallback callback)
        {
            // Same rule as the header: with no title there is no footer view and no footer space.
            if (option.footer == null || option.footer.title == null || option.footer.title.Length <= 0)
            {
                return null;
            }
            if (callback != null)
            {
                return callback(this, option.footer);
            }
            return new _FooterView(this, option.footer);
        }

        private List<IPlotAreaView> _buildPlotAreaViews(List<GrapeCity.DataVisualization.Options.IPlotAreaOption> options, List<GrapeCity.DataVisualization.Options.IPlotOption> plotOptions)
        {
            var result = new List<IPlotAreaView>();
            // With no plot areas configured, each plot option gets its own area at row i, column
            // 0. For example, three plots give rows 0, 1 and 2.
            if (options == null || options.Count <= 0)
            {
                var column = 0;
                var row = 0;
                while (row < plotOptions.Count)
                {
                    var plotAreaOption = new GrapeCity.DataVisualization.Options._PlotAreaOption(null, false) { row = row, column = column };
                    var plotAreaView = _buildPlotAreaView(_wrapPlotAreaOption(plotAreaOption, new List<GrapeCity.DataVisualization.Options.IPlotOption> { plotOptions[row] }));
                    if (plotAreaView != null)
                    {
                        result.push(plotAreaView);
                    }
                    row += 1;
                }
            }
            else
            {
                // Configured areas each receive the full plot list; the definition builder works
                // out which plots belong to each.
                foreach (var option in options)
                {
                    var plotAreaView = _buildPlotAreaView(_wrapPlotAreaOption(option, plotOptions));
                    if (plotAreaView != null)
                    {
                        result.push(plotAreaView);
                    }
                }
            }
            return result;
        }

        private IPlotAreaView _buildPlotAreaView(IPlotAreaDefinition definition)
        {
            // The view type is decided by the builder callback carried on the definition, not
            // here.
            return definition._plotAreaViewBuilderCallback(this, definition);
        }

        private IPlotAreaDefinition _wrapPlotAreaOption(GrapeCity.DataVisualization.Options.IPlotAreaOption option, List<GrapeCity.DataVisualization.Options.IPlotOption> plotOptions)
        {
            // Uses the built-in definition builders, passing along the config's plugins and the
            // definition's plugin collection.
            return _BuildInPlotAreaDefinitionBuilderCollection._buildInPlotAreaDefinitionBuilders()._plotAreaDefinition(_definition, option, plotOptions, _definition._dvConfigOption.plugins, _definition._pluginCollection);
        }

        #region IDvView

        public IDvDefinition _getDefinition()
        {
            return _definition;
        }
        public List<IPlotAreaView> _getPlotAreaViews()
        {
            return _plotAreaViews;
        }
        public int _indexOfPlotAreaView(IPlotAreaView plotAreaView)
        {
            return _plotAreaViews.indexOf(plotAreaView);
        }

        public void _traversePlotAreaView<TContext>(ITraverseViewCallBack<IPlotAreaView, TContext> callback, TContext context)
        {
            foreach (var plotAreaView in _plotAreaViews)
            {
                callback(plotAreaView, context);
            }
        }

        /// <summary>
        /// Flattens plot areas into their layout views and then into plot views. The same context
        /// object is passed through unchanged to every callback.
        /// </summary>
        public void _traversePlotView<TContext>(ITraverseViewCallBack<IPlotView, TContext> callback, TContext context)
        {
            _traversePlotAreaView((plotAreaView, plotAreaViewContext) =>
            {
                foreach (var layoutView in plotAreaView._getLayoutViews())
                {
                    foreach (var plotView in layoutView._findAllPlotViews())
                    {
                        callback(plotView, plotAreaViewContext);
                    }
                }
            }, context);
        }

        public void _loadDataSources(IDataSourceDictionary dataSources)
        {
            foreach (var plotAreaView in _plotAreaViews)
            {
                plotAreaView._loadDataSources(dataSources);
            }
        }

        /// <summary>
        /// Collects matches from every plot view, keeping plot area order and then plot view order.
        /// </summary>
        public List<IPointView> _query(string condition)
        {
            var result = new List<IPointView>();
            foreach (var plotAreaView in _plotAreaViews)
            {
                foreach (var plotView in plotAreaView._getPlotViews())
                {
                    result = result.concat(plotView._query(condition));
                }
            }
            return result;
        }

        /// <summary>
        /// Every point in every plot is updated, not only the listed ones: a point is selected
        /// exactly when it is in `points`, so an empty list clears all selection. `additionalKind`
        /// is written to every point, selected or not. Legends are refreshed after all points are
        /// set.
        /// </summary>
        public void _select(List<IPointModel> points, string additionalKind = null)
        {
            foreach (var plotAreaModel in plotAreas)
            {
                foreach (var plotsPaneModel in plotAreaModel.plotsPanes)
                {
                    foreach (var plotModel in plotsPaneModel.plots)
                    {
                        foreach (var pointModel in plotModel.points)
                        {
                            pointModel.selected = points.indexOf(pointModel) >= 0;
                            pointModel.additionalKind = additionalKind;
                        }
                    }
                }
            }
            foreach (var plotAreaModel in plotAreas)
            {
                _LegendUtility._updateLegendItemSelectedState(plotAreaModel);
            }
        }

        #endregion IDvView

        #region IView

        /// <summary>
        /// Stores the bounds first, because `_layoutContent` and later passes read them through
        /// `_getRectangle`.
        /// </summary>
        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _updateRectangle(rectangle);
            _layoutContent(render, rectangle, context);
        }

        public IRectangle _getRectangle()
        {
            return _rectangle;
        }

        public void _render(IRender render, IRenderContext context)
        {
            var rectangle = _getRectangle();
            // Nothing is drawn for an empty or negative area or a hidden view. Otherwise drawing
            // happens in a group carrying `_transform`.
            if (rectangle.width <= 0 || rectangle.height <= 0)
                return;
            if (!_isVisible())
                return;
            render.drawGroup(null, null, _transform, group => { _drawView(group, context); });
        }

        /// <summary>
        /// Children are tested before the view itself. Plot areas are tested in reverse order, then
        /// the footer, then the header, and the first hit wins.
        /// </summary>
        public HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult result = null;
            var rectangle = _getRectangle();
            if (rectangle == null)
                return null;
            // A point outside the bounds is rejected early only on this view's own z level; on
            // other levels the children are still asked.
            if (_zLevel == currentZLevel && !rectangle.contains(point))
                return null;
            foreach (var plotAreaModel in _plotAreaViews.concat().reverse())
            {
                result = plotAreaModel._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            if (_footerView != null)
            {
                result = _footerView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            if (_headerView != null)
            {
                result = _headerView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            // The control itself is only a hit on its own z level, and only when no prediction is
            // given or the prediction accepts the result.
            if (_zLevel != currentZLevel)
                return null;
            result = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.Control, null);
            if (prediction == null || prediction.predicate(result))
            {
                return result;
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Created on first request and kept, so later renders draw the same layer.
        /// </summary>
        public _WidgetLayer _widgetLayer()
        {
            if (_widgetLayer0 == null)
            {
                _widgetLayer0 = new _WidgetLayer();
            }
            return _widgetLayer0;
        }

        public IMatrix _transform { get; set; }
        public bool _visible { get; set; }
        public int _zLevel { get; set; }
        public int _zIndex { get; set; }
        /// <summary>
        /// Top of the view tree, so it has no owner.
        /// </summary>
        public IView _getOwnerView()
        {
            return null;
        }
        public bool _isVisible()
        {
            return _visible;
        }
        /// <summary>
        /// Passes disposal down to each plot area view.
        /// </summary>
        public virtual void dispose()
        {
            foreach (var plotAreaView in _plotAreaViews)
            {
                plotAreaView.dispose();
            }
        }


        #region IViewModel

        public GrapeCity.DataVisualization.Options.ElementType ElementKind => GrapeCity.DataVisualization.Options.ElementType.Control;
        public IViewModel parent => null;
        public GrapeCity.DataVisualization.Options.IConfigOption option => _definition._dvConfigOption;
        /// <summary>
        /// Exposed only when the header view also implements `IHeaderFooterModel`; a callback-built
        /// header may not, and then this is null.
        /// </summary>
        public IHeaderFooterModel header
        {
            get
            {
                switch (_headerView is IHeaderFooterModel)
                {
                    case true:
                        return (IHeaderFooterModel)_headerView;
                    default:
                        return null;
                }
            }
        }
        public IHeaderFooterModel footer
        {
            get
            {
                switch (_footerView is IHeaderFooterModel)
                {
                    case true:
                        return (IHeaderFooterModel)_footerView;
                    default:
                        return null;
                }
            }
        }
        /// <summary>
        /// Rebuilt on every read, keeping only views that are plot area models, in build order.
        /// </summary>
        public List<IPlotAreaModel> plotAreas => _plotAreaViews.map(plotAreaView => plotAreaView is IPlotAreaModel ? plotAreaView as IPlotAreaModel : null).filter(plotAreaModel => plotAreaModel != null);
        #endregion

        #region IDvModel
        /// <summary>
        /// The four model and view names return this view; every other name returns null.
        /// Subclasses can override this to answer more names.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IDvView":
                case "IDvModel":
                case "IViewModel":
                case "IModel":
                    return this;
                default:
                    return null;
            }
        }
        #endregion
    }
}
