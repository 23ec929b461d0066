/*
 * Builds and drives the root view of a chart: from the definition's config option it creates an
 * optional header view, an optional footer view and a list of plot area views, then runs them
 * through layout, rendering, hit testing, data loading, querying and selection. The layout pass
 * (_layout, _layoutContent, _layoutInnerContent) stores the view rectangle, removes border and
 * padding, puts the header at the top and the footer at the bottom, and hands the remaining space
 * to the plot area layout. The render pass (_render, _drawView, _renderInnerContent) reads the
 * rectangle stored by layout, so _layout must run before _render and _hitTest. Both passes reset
 * the context's header and footer label lists before and after they run.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The root view answers queryInterface for its own view and model interfaces by returning
    /// itself, and it has no owner or parent.
    /// </summary>
    public class _DvView : IDvView
    {
        /// <summary>
        /// Supplies the config option, plot options, plugin list and plugin collection that every
        /// build and style step reads.
        /// </summary>
        protected readonly IDvDefinition _definition;

        /// <summary>
        /// Null when the config has no header or the header title is empty; every use checks for
        /// null.
        /// </summary>
        protected readonly IHeaderView _headerView;
        protected readonly IFooterView _footerView;
        /// <summary>
        /// Order matters: layout and rendering go first to last, so later areas paint on top, while
        /// hit testing goes last to first so the topmost area wins.
        /// </summary>
        protected readonly List<IPlotAreaView> _plotAreaViews;

        /// <summary>
        /// The header and footer callbacks may be null, in which case the default header and footer
        /// views are built.
        /// </summary>
        public _DvView(IDvDefinition dvDefinition, IHeaderViewBuilderCallback headerViewBuilderCallback, IFooterViewBuilderCallback footerViewBuilderCallback)
        {
            _transform = null;
            _visible = true;
            _zLevel = 0;
            _zIndex = 0;

            // Must be assigned before the build calls below, because _buildPlotAreaDefinition
            // reads this field and not a parameter.
            _definition = dvDefinition;

            _headerView = _buildHeaderView(_definition._dvConfigOption, headerViewBuilderCallback);
            _footerView = _buildFooterView(_definition._dvConfigOption, footerViewBuilderCallback);
            _plotAreaViews = _buildPlotAreaViews(_definition._dvConfigOption.plotAreas, _definition._plotOptions);
        }

        /// <summary>
        /// Built on first use and then reused; _applyStyle applies a clone, so changes made later
        /// to render state do not alter this cached style.
        /// </summary>
        private IStyle _defaultStyle;
        public IStyle _getDefaultStyle()
        {
            if (_defaultStyle == null)
            {
                _defaultStyle = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _defaultStyle.fill = new _CssColor("none");
                _defaultStyle.stroke = new _CssColor("#666666");
                _defaultStyle.strokeWidth = 0;
                _defaultStyle.fontFamily = null;
                _defaultStyle.fontSize = "14";
                _defaultStyle.textFill = "#666666";
            }
            return _defaultStyle;
        }

        public void _layoutData()
        {
            foreach (var plotAreaView in _plotAreaViews)
            {
                plotAreaView._layoutData();
            }
        }

        /// <summary>
        /// Until _updateRectangle runs, this holds Rect.ReadOnlyRect, which is what _render and
        /// _hitTest see if layout has not yet run.
        /// </summary>
        IRectangle _rect = Rect.ReadOnlyRect;
        public void _updateRectangle(IRectangle rectangle)
        {
            // Cloned so that later changes the caller makes to its rectangle do not move this
            // view.
            _rect = rectangle.clone();
        }

        /// <summary>
        /// May return null; both callers skip the padding step in that case.
        /// </summary>
        protected IPaddingOption _paddings()
        {
            return _definition._dvConfigOption.padding;
        }

        /// <summary>
        /// The border style is applied only to learn the stroke width for the inner rectangle, and
        /// the transform is restored before inner layout so that border settings do not reach the
        /// children. The inner rectangle is taken from the stored rectangle returned by
        /// _getRectangle.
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
        /// Mirrors the layout pass: it shrinks the rectangle by the stroke and padding in the same
        /// way _calculateInnerRectangle does, so the children render into the same space they were
        /// laid out in.
        /// </summary>
        protected void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            _applyBorderStyle(render);
            _applyBackgroundStyle(render);

            var rect = _getRectangle().clone();

            // A frame is drawn only when it would be visible, meaning a fill that is not
            // transparent or a positive stroke width.
            if (!_ColorUtility._isTransparent(render.fill) || (render.strokeWidth.HasValue && render.strokeWidth > 0))
            {
                // A non-transparent fill with a null stroke width reaches this line, so a missing
                // stroke width is read as zero.
                var strokeWidth = render.strokeWidth.GetValueOrDefault();

                if (_zLevel == context._currentZLevel)
                {
                    // The rectangle is inset by half the stroke so that a stroke centered on the
                    // path stays inside the view. For example, left 0, width 100 and stroke 4 give
                    // a rectangle at left 2 with width 96. The frame is drawn only at this view's
                    // own z level.
                    render.drawRect(
                        rect.left + strokeWidth / 2,
                        rect.top + strokeWidth / 2,
                        rect.width - strokeWidth,
                        rect.height - strokeWidth,
                        null,
                        null);
                }

                // The stroke is removed from the content rectangle at every z level, so the
                // content keeps the same position whichever level is being drawn.
                rect.inflate(-strokeWidth, -strokeWidth);
            }

            render.restoreTransform();
            var padding = this._paddings();

            if (padding != null)
            {
                // Padding is subtracted side by side. For example, width 400 with left padding 10
                // and right padding 20 leaves 370.
                rect = new Rect(
                     rect.left + padding.left.value,
                     rect.top + padding.top.value,
                     rect.width - padding.left.value - padding.right.value,
                     rect.height - padding.top.value - padding.bottom.value);
            }

            _renderInnerContent(render, rect, context);
        }

        /// <summary>
        /// The header is measured and placed at the top, then the footer is sized and placed at the
        /// bottom of what remains, and the plot areas share the space left between them.
        /// </summary>
        protected void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            context._headerLabels = new List<IRectangle>();
            context._footerLabels = new List<IRectangle>();

            render.beginTransform();
            _applyStyle(render);

            rectangle = rectangle.clone();
            // Border plus padding can exceed a small view and produce a negative size, so both
            // dimensions are clamped to zero before they are measured.
            if (rectangle.width < 0)
            {
                rectangle.width = 0;
            }
            if (rectangle.height < 0)
            {
                rectangle.height = 0;
            }

            IRectangle restRect = rectangle.clone();

            if (_headerView != null)
            {
                // The header is measured against the full inner size and centered horizontally.
                // For example, an inner width of 400 and a header width of 120 place the header
                // 140 in from the left.
                var pair = _headerView._measure(render, new Size(rectangle.width, rectangle.height));

                var bounds = new Rect(
                            restRect.left + (restRect.width - pair.Size.width) / 2,
                            restRect.top,
                            pair.Size.width,
                            pair.Size.height);

                _headerView._layout(render, bounds, context);

                // The space left for the footer and the plot areas starts below the header.
                restRect.top += bounds.height;
                restRect.height -= bounds.height;
            }
            if (_footerView != null)
            {
                var footerRect = restRect.clone();
                // Like the header, the footer is measured against the full inner size rather than
                // the space left after the header.
                var pair = _footerView._measure(render, new Size(rectangle.width, rectangle.height));
                var footerWidth = _definition._dvConfigOption.footer.width;
                var footerMaxWidth = footerRect.width;

                // Auto uses the measured width, Pixel uses an absolute value, and Percentage
                // multiplies a fraction by the remaining width, so 0.5 of 400 gives 200. Any other
                // enum value keeps the full width.
                if (footerWidth != null)
                {
                    if (footerWidth.type == ValueOptionType.Enum)
                    {
                        if (_NativeExtension._equalWithEnum(footerWidth.value, HeaderFooterWidthOptionType.Auto))
                        {
                            footerMaxWidth = pair.Size.width;
                        }
                    }
                    else if (footerWidth.type == ValueOptionType.Pixel)
                    {
                        footerMaxWidth = footerWidth.value;
                    }
                    else if (footerWidth.type == ValueOptionType.Percentage)
                    {
                        footerMaxWidth = footerWidth.value * footerRect.width;
                    }
                }

                // The width option can only narrow the footer, never widen it. A narrower footer
                // is centered, so a width of 200 in 400 moves the left edge by 100.
                if (footerMaxWidth < footerRect.width)
                {
                    footerRect.left += (footerRect.width - footerMaxWidth) / 2;
                    footerRect.width = footerMaxWidth;
                }

                var footerHeight = _definition._dvConfigOption.footer.height;
                var footerMaxHeight = _definition._dvConfigOption.footer.maxHeight;

                // When maxHeight is set, height is ignored and the measured height is only capped.
                // A Percentage is taken of the inner rectangle's height, so 0.25 of 300 caps a
                // measured 90 at 75. Other types leave maxHeight at double.MaxValue, which means
                // no cap.
                if (footerMaxHeight != null)
                {
                    var maxHeight = double.MaxValue;
                    if (footerMaxHeight.type == ValueOptionType.Percentage)
                    {
                        maxHeight = footerMaxHeight.value * rectangle.height;
                    }
                    else if (footerMaxHeight.type == ValueOptionType.Pixel)
                    {
                        maxHeight = footerMaxHeight.value;
                    }
                    if (pair.Size.height > maxHeight)
                    {
                        pair.Size.height = maxHeight;
                    }
                }
                else if (footerHeight != null)
                {
                    // A fixed height replaces the measured height outright, and a Percentage is
                    // again taken of the full inner height.
                    if (footerHeight.type == ValueOptionType.Percentage)
                    {
                        pair.Size.height = footerHeight.value * rectangle.height;
                    }
                    else if (footerHeight.type == ValueOptionType.Pixel)
                    {
                        pair.Size.height = footerHeight.value;
                    }
                }

                // The footer height is capped at the space left below the header, so the footer
                // never overlaps the header.
                if (pair.Size.height > restRect.height)
                {
                    pair.Size.height = restRect.height;
                }

                // The footer is anchored to the bottom of the remaining space and uses the width
                // and horizontal offset computed above.
                _footerView._layout(render, new Rect(footerRect.left, restRect.bottom - pair.Size.height, footerRect.width, pair.Size.height), context);

                // The remaining space now lies between the header and the footer and is what the
                // plot areas receive.
                restRect.height -= pair.Size.height;
            }

            {
                // The plot area layout analyses the views against the remaining rectangle, and
                // each view is then laid out in the rectangle it reports through _getRectangle.
                var pair = new _PlotAreaLayout(_definition._dvConfigOption.plotAreaLayout);
                pair._analyse(_plotAreaViews, restRect);

                foreach (var plotAreaView in _plotAreaViews)
                {
                    plotAreaView._layout(render, plotAreaView._getRectangle(), context);
                }
            }

            render.restoreTransform();

            // Fresh lists after the pass keep label rectangles collected here out of the next
            // pass.
            context._footerLabels = new List<IRectangle>();
            context._headerLabels = new List<IRectangle>();
        }

        /// <summary>
        /// Children are drawn in this order: header, then footer, then plot areas. The widget layer
        /// is drawn last, after the style transform has been restored.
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

            // The widget layer exists only after _widgetLayer has been called at least once.
            if (_internalWidgetLayer != null)
            {
                _internalWidgetLayer.render(render);
            }
        }

        /// <summary>
        /// Styles are layered, with later calls overriding earlier ones: a clone of the default
        /// style, then the config style, then the config text style.
        /// </summary>
        protected void _applyStyle(IRender render)
        {
            IStyle style;
            style = _StyleCloneMaker._styleCloneMaker._cloneOf(_getDefaultStyle());
            _StyleUtility._applyAllStyle(render, style);
            _OptionUtility._applyStyleOption(render, _definition._dvConfigOption.style);
            _OptionUtility._applyTextStyleOption(render, _definition._dvConfigOption.textStyle);
        }

        /// <summary>
        /// Border settings are layered in the same way: the default border style, then the line
        /// settings from the config style, then borderStyle, with the last one winning.
        /// </summary>
        protected void _applyBorderStyle(IRender render)
        {
            _StyleUtility._applyStyle(render, _ViewUtility._defaultBorderStyle());
            _OptionUtility._applyLineStyleFromStyleOption(render, _definition._dvConfigOption.style);
            _OptionUtility._applyLineStyleOption(render, _definition._dvConfigOption.borderStyle);
        }

        /// <summary>
        /// The fill starts as none, then style.backgroundColor is applied, then the top-level
        /// backgroundColor, so the top-level color wins when both are set.
        /// </summary>
        protected void _applyBackgroundStyle(IRender render)
        {
            _StyleUtility._applyFill(render, _CssColor.NoneColor());
            _OptionUtility._applyFillOption(render, _definition._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _definition._dvConfigOption.backgroundColor);
        }

        /// <summary>
        /// The stroke is removed only when its width is present and positive, and then the padding
        /// is subtracted. The result can have a negative width or height, which _layoutInnerContent
        /// clamps.
        /// </summary>
        protected IRectangle _calculateInnerRectangle(IRender render, IRectangle rectangle)
        {
            var toReturn = rectangle.clone();
            var strokeWdith = render.strokeWidth;
            if (strokeWdith.HasValue && strokeWdith.Value > 0)
            {
                toReturn.inflate(-strokeWdith.Value, -strokeWdith.Value);
            }
            var padding = this._paddings();
            if (padding != null)
            {
                toReturn = new Rect(
                    toReturn.left + padding.left.value,
                    toReturn.top + padding.top.value,
                    toReturn.width - padding.left.value - padding.right.value,
                    toReturn.height - padding.top.value - padding.bottom.value);
            }
            return toReturn;
        }

        /// <summary>
        /// A header view exists only when the header option has a non-empty title; a supplied
        /// callback replaces the default _HeaderView.
        /// </summary>
        IHeaderView _buildHeaderView(IConfigOption option, IHeaderViewBuilderCallback headerViewBuilderCallback)
        {
            if (option.header != null && option.header.title != null && option.header.title.Length > 0)
            {
                if (headerViewBuilderCallback == null)
                {
                    return new _HeaderView(this, option.header);
                }
                return headerViewBuilderCallback(this, option.header);
            }
            return null;
        }

        IFooterView _buildFooterView(IConfigOption option, IFooterViewBuilderCallback footerViewBuilderCallback)
        {
            if (option.footer != null && option.footer.title != null && option.footer.title.Length > 0)
            {
                if (footerViewBuilderCallback == null)
                {
                    return new _FooterView(this, option.footer);
                }
                return footerViewBuilderCallback(this, option.footer);
            }
            return null;
        }

        /// <summary>
        /// When plot areas are configured, each area definition receives the full plot list.
        /// Otherwise, one area is made per plot, holding just that plot. In that second branch
        /// plots must not be null. Views that come back null are dropped.
        /// </summary>
        List<IPlotAreaView> _buildPlotAreaViews(List<IPlotAreaOption> plotAreas, List<IPlotOption> plots)
        {
            var toReturn = new List<IPlotAreaView>();
            int row = 0, column = 0;
            if (plotAreas != null && plotAreas.Count > 0)
            {
                foreach (var plotAreaOption in plotAreas)
                {
                    var plotAreaView = _buildPlotAreaView(_buildPlotAreaDefinition(plotAreaOption, plots));
                    if (plotAreaView != null)
                    {
                        toReturn.push(plotAreaView);
                    }
                }
            }
            else
            {
                column = 0;
                row = 0;
                // Each plot gets its own row in column 0, so three plots produce areas at rows 0,
                // 1 and 2.
                for (; row < plots.Count; row++)
                {
                    var plotAreaOption = new _PlotAreaOption(null, false)
                    {
                        row = row,
                        column = column,
                    };
                    var plotAreaView = _buildPlotAreaView(_buildPlotAreaDefinition(plotAreaOption, new List<IPlotOption>()
                    {
                        plots.@get(row)
                    }));
                    if (plotAreaView != null)
                    {
                        toReturn.push(plotAreaView);
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// The kind of view is decided by the callback stored on the plot area definition, not by
        /// this class.
        /// </summary>
        IPlotAreaView _buildPlotAreaView(IPlotAreaDefinition definition)
        {
            return definition._plotAreaViewBuilderCallback(this, definition);
        }

        IPlotAreaDefinition _buildPlotAreaDefinition(IPlotAreaOption plotAreaOption, List<IPlotOption> plots)
        {
            // The definition gets the dv definition, the area option, the plots, the configured
            // plugins and the plugin collection.
            return _BuildInPlotAreaDefinitionBuilderCollection._buildInPlotAreaDefinitionBuilders()._plotAreaDefinition(_definition, plotAreaOption, plots, _definition._dvConfigOption.plugins, _definition._pluginCollection);
        }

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
            foreach(var plotAreaView in this._plotAreaViews)
            {
                callback(plotAreaView, context);
            }
        }
        /// <summary>
        /// Flattens the tree by visiting every plot view in every layout view of every plot area,
        /// in plot area order.
        /// </summary>
        public void _traversePlotView<TContext>(ITraverseViewCallBack<IPlotView, TContext> callback, TContext context)
        {
            _traversePlotAreaView<TContext>((plotAreaView, innerContext) =>
            {
                foreach (var layoutView in plotAreaView._getLayoutViews())
                {
                    foreach (var plotView in layoutView._findAllPlotViews())
                    {
                        callback(plotView, innerContext);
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
        /// Results are appended plot view by plot view in plot area order; when nothing matches,
        /// the list is empty.
        /// </summary>
        public List<IPointView> _query(string condition)
        {
            var toReturn = new List<IPointView>();

            foreach (var plotAreaView in _plotAreaViews)
            {
                foreach (var plotView in plotAreaView._getPlotViews())
                {
                    toReturn = toReturn.concat(plotView._query(condition));
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Every point in every plot of every pane is marked selected only if it appears in the
        /// points list, so an empty list clears the whole selection. The additionalKind value is
        /// written to all points, selected or not, and then each area's legend selection state is
        /// refreshed.
        /// </summary>
        public void _select(List<IPointModel> points, string additionalKind = null)
        {
            foreach (var plotAreaView in this.plotAreas)
            {
                foreach (var plotsPane in plotAreaView.plotsPanes)
                {
                    foreach (var plot in plotsPane.plots)
                    {
                        foreach (var point in plot.points)
                        {
                            point.selected = (points.indexOf(point) >= 0);
                            point.additionalKind = additionalKind;
                        }
                    }
                }
            }

            foreach (var plotAreaView in this.plotAreas)
            {
                _LegendUtility._updateLegendItemSelectedState(plotAreaView);
            }
        }

        /// <summary>
        /// Must run before _render and _hitTest, which both read the rectangle stored here.
        /// </summary>
        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _updateRectangle(rectangle);
            _layoutContent(render, rectangle, context);
        }

        public IRectangle _getRectangle()
        {
            return _rect;
        }

        /// <summary>
        /// Nothing is drawn when the stored rectangle is empty or the view is hidden; otherwise
        /// drawing happens inside a group that applies _transform.
        /// </summary>
        public void _render(IRender render, IRenderContext context)
        {
            var rect = _getRectangle();
            if (rect.width <= 0 || rect.height <= 0)
            {
                return;
            }
            if (!_isVisible())
            {
                return;
            }

            render.drawGroup(null, null, _transform, (groupRender) =>
            {
                this._drawView(groupRender, context);
            });
        }

        /// <summary>
        /// Plot areas are tested last to first, then the footer, then the header, and the view
        /// itself comes last, matching the order in which they appear on top.
        /// </summary>
        public HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult toReturn = null;

            var rect = _getRectangle();
            if (rect == null)
            {
                return null;
            }

            // The bounds check applies only at this view's own z level; at other levels the
            // children are still tested, because they may be drawn at that level.
            if (_zLevel == currentZLevel && !rect.contains(point))
            {
                return null;
            }

            foreach (var plotAreaView in _plotAreaViews.concat().reverse())
            {
                toReturn = plotAreaView._hitTest(point, currentZLevel, prediction);
                if (toReturn != null)
                {
                    return toReturn;
                }
            }

            var footer = this._footerView;
            if (footer != null)
            {
                toReturn = footer._hitTest(point, currentZLevel, prediction);
                if (toReturn != null)
                {
                    return toReturn;
                }
            }

            var header = this._headerView;
            if (header != null)
            {
                toReturn = header._hitTest(point, currentZLevel, prediction);
                if (toReturn != null)
                {
                    return toReturn;
                }
            }

            // The view itself is reported as a hit only at its own z level, and only if the
            // prediction, when one is given, accepts the result.
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            toReturn = new HitTestResult(point, this, this, ElementType.Control, null);
            if (prediction == null)
            {
                return toReturn;
            }
            if (prediction.predicate(toReturn))
            {
                return toReturn;
            }
            return null;
        }

        /// <summary>
        /// Created on first call and reused afterwards; rendering draws it only once it exists.
        /// </summary>
        public _WidgetLayer _widgetLayer()
        {
            if (this._internalWidgetLayer == null)
            {
                _internalWidgetLayer = new _WidgetLayer();
            }
            return _internalWidgetLayer;
        }

        /// <summary>
        /// These properties simply wrap the backing fields declared near the end of the class, and
        /// the constructor sets them.
        /// </summary>
        public IMatrix _transform
        {
            get
            {
                return this._innerTransform;
            }
            set
            {
                this._innerTransform = value;
            }
        }
        public bool _visible
        {
            get
            {
                return this._innerVisible;
            }
            set
            {
                this._innerVisible = value;
            }
        }
        public int _zLevel
        {
            get
            {
                return this._innerZLevel;
            }
            set
            {
                this._innerZLevel = value;

            }
        }
        public int _zIndex
        {
            get
            {
                return this._innerZIndex;
            }
            set
            {
                this._innerZIndex = value;

            }
        }

        /// <summary>
        /// As the root view, it has no owner.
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
        /// Disposes each plot area view.
        /// </summary>
        public virtual void dispose()
        {
            foreach (var plotAreaView in _plotAreaViews)
            {
                plotAreaView.dispose();
            }
        }

        public ElementType ElementKind
        {
            get
            {
                return ElementType.Control;
            }
        }

        public IViewModel parent
        {
            get
            {
                return null;
            }
        }

        public IConfigOption option
        {
            get
            {
                return _definition._dvConfigOption;
            }
        }

        /// <summary>
        /// Returns null when the header view does not implement IHeaderFooterModel, which can
        /// happen with a view built by a callback.
        /// </summary>
        public IHeaderFooterModel header
        {
            get
            {
                if (this._headerView == null)
                {
                    return null;
                }
                if (this._headerView is IHeaderFooterModel)
                {
                    return this._headerView as IHeaderFooterModel;
                }
                return null;
            }
        }
        public IHeaderFooterModel footer
        {
            get
            {
                if (this._footerView == null)
                {
                    return null;
                }
                if (this._footerView is IHeaderFooterModel)
                {
                    return this._footerView as IHeaderFooterModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Only the plot area views that also implement IPlotAreaModel are exposed; _select
        /// iterates this filtered list.
        /// </summary>
        public List<IPlotAreaModel> plotAreas
        {
            get
            {
                return this._plotAreaViews.map(a => a as IPlotAreaModel).filter(a => a != null);
            }
        }

        bool _innerVisible = true;
        IMatrix _innerTransform = null;
        _WidgetLayer _internalWidgetLayer;
        int _innerZLevel;
        int _innerZIndex;
        /// <summary>
        /// Matching is exact and case-sensitive; any other name returns null.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            if (name == "IDvView")
            {
                return this;
            }
            else if (name == "IModel")
            {
                return this;
            }
            else if (name == "IViewModel")
            {
                return this;
            }
            else if (name == "IDvModel")
            {
                return this;
            }
            return null;
        }

    }
}
