/*
 * Lays out, draws and hit-tests a chart's plot area as a scrollable view: each plot view and its
 * overlay views are laid out, then drawn in layers, and hit testing walks the same layers in
 * reverse so the topmost drawn item wins. Layout sorts the plot views' overlays into two shared
 * lists that drawing and hit testing then read, so layout must run before either. In
 * label-rendering mode, axis labels and displayables go into scrollable render groups whose
 * offsets `_redraw` moves, and `flush` refills the content group from the displayable pipeline
 * without a full render.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotListView<TOwnerView> : _ScrollableView<TOwnerView>, IPlotListView, IScrollableView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IDisplayable, IFlushable
        where TOwnerView : ICoordinateSystemView
    {
        private readonly string _className;
        /// <summary>
        /// Overlays whose display is Front, rebuilt on every layout; drawn after all plot views and
        /// hit-tested first.
        /// </summary>
        private readonly List<IOverlayView> _scrollableOverlayViews;
        /// <summary>
        /// Overlays whose display is Back, rebuilt on every layout; drawn before all plot views and
        /// hit-tested last.
        /// </summary>
        private readonly List<IOverlayView> _unscrollableOverlayViews;
        /// <summary>
        /// Kept in insertion order, which is the drawing order; hit testing walks it in reverse.
        /// </summary>
        private readonly List<IPlotView> _plotViewList;
        /// <summary>
        /// Starts empty; outside code reaches it through `queryInterface("IDisplayablePipeLine")`,
        /// and its contents fill the content group.
        /// </summary>
        protected readonly DisplayablePipeLine _displayablePipeLine;
        /// <summary>
        /// Null until `createGroup` returns a group for the labels; `_redraw` skips it while null.
        /// </summary>
        private IReferenceGroupRenderEngineElement _scrollLabelsGroup;
        /// <summary>
        /// Set by both `_renderScrollableContent` and `_renderNonScrollableContent`, so the group
        /// from the last of these calls is the one kept. While null, `_draw` flushes the pipeline
        /// straight into the render and `flush` does nothing.
        /// </summary>
        private IReferenceGroupRenderEngineElement _scrollContentGroup;

        public _PlotListView(TOwnerView ownerView) : base(ownerView)
        {
            _className = "gcdv-plots";
            _plotViewList = new List<IPlotView>();
            _scrollableOverlayViews = new List<IOverlayView>();
            _unscrollableOverlayViews = new List<IOverlayView>();
            _displayablePipeLine = new DisplayablePipeLine(Array.Empty<IDisplayable>());
        }

        public ICoordinateSystemView _getCoordinateSystemView()
        {
            return _ownerView;
        }

        public IPlotView[] _getPlotViews()
        {
            return ArrayExtension.toArray(_plotViewList);
        }

        public void _addPlotView(IPlotView plotView)
        {
            ArrayExtension.push(_plotViewList, plotView);
        }

        /// <summary>
        /// Scrolling needs the base view to allow it and a zoomed owner, meaning a horizontal or
        /// vertical view size other than 1.
        /// </summary>
        public override bool _canScroll()
        {
            if (!base._canScroll())
            {
                return false;
            }
            var ownerView = _ownerView;
            if (ownerView._horizontalViewSize != 1d)
            {
                return true;
            }
            return ownerView._verticalViewSize != 1d;
        }

        /// <summary>
        /// The view size is the visible fraction of the content, so dividing by it gives the full
        /// scrollable extent. For example, a width of 400 and a horizontal view size of 0.5 give a
        /// logical width of 800.
        /// </summary>
        public override ISize _getLogicSize()
        {
            var ownerView = _ownerView;
            var hViewSize = ownerView._horizontalViewSize;
            var vViewSize = ownerView._verticalViewSize;
            return new Size(_getRectangle().width / hViewSize, _getRectangle().height / vViewSize);
        }

        /// <summary>
        /// Moves the existing groups to the current scroll position and flushes them, so scrolling
        /// does not rebuild their content.
        /// </summary>
        protected override void _redraw()
        {
            base._redraw();
            if (_scrollLabelsGroup != null)
            {
                _scrollLabelsGroup.offsetX = _getScrollX();
                _scrollLabelsGroup.offsetY = _getScrollY();
                _scrollLabelsGroup.flush();
            }
            if (_scrollContentGroup != null)
            {
                _scrollContentGroup.offsetX = _getScrollX();
                _scrollContentGroup.offsetY = _getScrollY();
                _scrollContentGroup.flush();
            }
        }

        /// <summary>
        /// Outside label mode the base class draws the content. In label mode, two groups of
        /// logical size are placed over the viewport: first the labels, drawn by the base content,
        /// then the displayables from the pipeline.
        /// </summary>
        protected override void _renderScrollableContent(IRender render, IRenderContext context)
        {
            if (!context._renderLabel)
            {
                base._renderScrollableContent(render, context);
                return;
            }
            var logicSize = _getLogicSize();
            var rectangle = _getViewport();
            _renderScrollableAxisLabels(render, context, rectangle, logicSize);
            var contentSize = _getLogicSize();
            var viewport = _getViewport();
            _renderScrollableContentContent(render, context, viewport, contentSize);
        }

        /// <summary>
        /// In label mode this also creates a content group, sized to the plot area rectangle rather
        /// than to the logical size, and it replaces any group stored by the scrollable pass.
        /// </summary>
        protected override void _renderNonScrollableContent(IRender render, IRenderContext context)
        {
            base._renderNonScrollableContent(render, context);
            if (!context._renderLabel)
            {
                return;
            }
            var ownerView = _ownerView;
            var plotAreaRect = ownerView._getLayoutView()._getPlotAreaView()._getRectangle();
            var plotAreaSize = plotAreaRect.size;
            _renderScrollableContentContent(render, context, plotAreaRect, plotAreaSize);
        }

        private void _renderScrollableAxisLabels(IRender render, IRenderContext context, IRectangle rectangle, ISize size)
        {
            // The callback draws the base content into the group. If no group is returned, the
            // same content is drawn once through `drawGroup`, which leaves no group for `_redraw`
            // to move.
            _scrollLabelsGroup = render.createGroup("scroll-labels", null, _transform, rectangle, size.width, size.height, _getScrollX(), _getScrollY(), new CallbackGroupContentDraw(groupRender => _invokeBaseRenderContent(groupRender, context)));
            if (_scrollLabelsGroup == null)
            {
                render.drawGroup("scroll-labels", null, _transform, new CallbackGroupContentDraw(groupRender => _invokeBaseRenderContent(groupRender, context)));
            }
        }

        private void _renderScrollableContentContent(IRender render, IRenderContext context, IRectangle rectangle, ISize size)
        {
            // There is no fallback here. A null result leaves `_scrollContentGroup` null, which
            // makes `_draw` flush the pipeline directly.
            _scrollContentGroup = render.createGroup(_className + "-display", null, _transform, rectangle, size.width, size.height, _getScrollX(), _getScrollY(), new CallbackGroupContentDraw(groupRender => _displayablePipeLine._flush(groupRender, context)));
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Cloned so that clamping and resizing do not change the caller's rectangle; negative
            // sizes are clamped to zero.
            rectangle = rectangle.clone();
            if (rectangle.width < 0d)
            {
                rectangle.width = 0d;
            }
            if (rectangle.height < 0d)
            {
                rectangle.height = 0d;
            }
            var plotRectangle = rectangle;
            var ownerView = _ownerView;
            // Chart types other than "Xy" are laid out at the full logical size when scrolling is
            // possible. For example, a 300×200 area with view sizes 0.5 and 1 gives a plot
            // rectangle of 600×200.
            if (ownerView._getDefinition()._type != "Xy" && _canScroll())
            {
                var logicSize = _getLogicSize();
                plotRectangle = rectangle.clone();
                plotRectangle.width = logicSize.width;
                plotRectangle.height = logicSize.height;
            }
            // Both lists are emptied before refilling, so repeated layouts do not add the same
            // overlays twice.
            ArrayExtension.setLength(_scrollableOverlayViews, 0d);
            ArrayExtension.setLength(_unscrollableOverlayViews, 0d);
            foreach (var plotView in _plotViewList)
            {
                plotView._layout(render, plotRectangle, context);
                foreach (var overlayView in plotView._getOverlayViews())
                {
                    // Only Back and Front overlays are stored here. FrontOfPlot and BackOfPlot
                    // overlays are read from each plot view at draw time, but every overlay is
                    // laid out.
                    var display = overlayView._getDefinition()._display;
                    if (display == OverlayDisplay.Back)
                    {
                        ArrayExtension.push(_unscrollableOverlayViews, overlayView);
                    }
                    else if (display == OverlayDisplay.Front)
                    {
                        ArrayExtension.push(_scrollableOverlayViews, overlayView);
                    }
                    overlayView._layout(render, context);
                }
            }
        }

        protected override string _getClassName()
        {
            return _className;
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._renderInnerContent(render, rectangle, context);
            _draw(render, context);
        }

        protected void _drawOverlayViews(List<IOverlayView> overlayViews, IRender render, IRenderContext context)
        {
            foreach (var overlayView in overlayViews)
            {
                overlayView._render(render, context);
            }
        }

        /// <summary>
        /// Drawing order runs from bottom to top: Back overlays, then for each plot its BackOfPlot
        /// overlays, the plot, and its FrontOfPlot overlays, and finally Front overlays. Label mode
        /// follows the same order but skips the plot views themselves and the adorners.
        /// </summary>
        public void _draw(IRender render, IRenderContext context)
        {
            if (context._renderLabel)
            {
                _drawOverlayViews(_unscrollableOverlayViews, render, context);
                foreach (var plotView in _plotViewList)
                {
                    // FrontOfPlot overlays are collected while BackOfPlot ones are drawn at once,
                    // so the collected ones end up above this plot's BackOfPlot overlays.
                    var frontOfPlotViews = new List<IOverlayView>();
                    foreach (var overlayView in plotView._getOverlayViews())
                    {
                        var display = overlayView._getDefinition()._display;
                        if (display == OverlayDisplay.FrontOfPlot)
                        {
                            ArrayExtension.push(frontOfPlotViews, overlayView);
                        }
                        else if (display == OverlayDisplay.BackOfPlot)
                        {
                            overlayView._render(render, context);
                        }
                    }
                    _drawOverlayViews(frontOfPlotViews, render, context);
                }
                _drawOverlayViews(_scrollableOverlayViews, render, context);
                // Only when no content group exists, for example when `createGroup` returned null,
                // is the pipeline drawn here. Otherwise the group's own callback draws it.
                if (_scrollContentGroup == null)
                {
                    _displayablePipeLine._flush(render, context);
                }
                return;
            }

            _drawOverlayViews(_unscrollableOverlayViews, render, context);
            foreach (var plotView in _plotViewList)
            {
                var frontOfPlotViews = new List<IOverlayView>();
                foreach (var overlayView in plotView._getOverlayViews())
                {
                    var display = overlayView._getDefinition()._display;
                    if (display == OverlayDisplay.FrontOfPlot)
                    {
                        ArrayExtension.push(frontOfPlotViews, overlayView);
                    }
                    else if (display == OverlayDisplay.BackOfPlot)
                    {
                        overlayView._render(render, context);
                    }
                }
                plotView._render(render, context);
                _drawOverlayViews(frontOfPlotViews, render, context);
            }

            var ownerView = _ownerView;
            // The chart definition's setting applies unless the render context carries an
            // API-selected style, whose setting then overrides it.
            var displayAdorners = ownerView._getDefinition()._dvConfigOption.selectedStyle.adorners;
            if (context.apiSelectedStyle != null)
            {
                displayAdorners = context.apiSelectedStyle.adorners;
            }
            if (displayAdorners)
            {
                var options = new List<IConfigPluginOption>();
                var pluginCollection = _getCoordinateSystemView()._getLayoutView()._getDefinition()._pluginCollection;
                // A "Dot" adorner renderer is built with no options; if the builders return none,
                // no adorners are drawn.
                var adornerRender = _BuildInAdornerRenderBuilderCollection._defaultBuildInAdornerRenderBuilders()._adornerRender("Dot", options, pluginCollection);
                if (adornerRender != null)
                {
                    foreach (var plotView in _plotViewList)
                    {
                        foreach (var adornerSelectingView in plotView._getAdornerSelectingViews())
                        {
                            // Each adorner view is drawn between a paired `beginTransform` and
                            // `restoreTransform`, so transform changes stay within that view.
                            render.beginTransform();
                            adornerRender.render(render, adornerSelectingView._getAdornerLocations());
                            render.restoreTransform();
                        }
                    }
                }
            }
            // Front overlays are drawn last, above plots and adorners, matching their first place
            // in hit testing.
            _drawOverlayViews(_scrollableOverlayViews, render, context);
        }

        public bool _contains(IPoint point)
        {
            return false;
        }

        public bool _cutOff()
        {
            return false;
        }

        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IDisplayablePipeLine")
            {
                return _displayablePipeLine;
            }
            // Returns this view as flushable only when `flush` could do work: a content group
            // exists and a render can be obtained from the plot area's view.
            if (name == "IFlushable")
            {
                if (_scrollContentGroup == null)
                {
                    return null;
                }
                var ownerView = _ownerView;
                var render = _DvViewUtility._render(ownerView._getLayoutView()._getPlotAreaView()._getDvView());
                if (render == null)
                {
                    return null;
                }
                return this;
            }
            return base.queryInterface(name);
        }

        public IReferenceGroupRenderEngineElement referenceGroupElement => _scrollContentGroup;

        /// <summary>
        /// Rebuilds the content group in place. It opens the group as the reference target, removes
        /// all its children, reapplies the group's stored styles inside a transform, redraws the
        /// pipeline with a new render context, then marks the group dirty and flushes it.
        /// </summary>
        public void flush()
        {
            if (_scrollContentGroup == null)
            {
                return;
            }
            var ownerView = _ownerView;
            var render = _DvViewUtility._render(ownerView._getLayoutView()._getPlotAreaView()._getDvView());
            if (render == null)
            {
                return;
            }
            render.startReferenceGroup(_scrollContentGroup);
            ArrayExtension.splice<IRenderEngineElement>(_scrollContentGroup.children, 0, _scrollContentGroup.children.Count, Array.Empty<IRenderEngineElement>());
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, _scrollContentGroup.styleContext);
            var renderContext = new _RenderContext();
            _displayablePipeLine._flush(render, renderContext);
            render.restoreTransform();
            render.endReferenceGroup();
            _scrollContentGroup.dirty();
            _scrollContentGroup.flush();
        }

        /// <summary>
        /// Views on another z level never match. When scrolling is possible and the point lies
        /// outside this view, or the view has no rectangle, the base handles it. Otherwise the
        /// point is shifted by the scroll offsets into content coordinates.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (_zLevel != currentZLevel)
            {
                return null;
            }
            var rectangle = _getRectangle();
            if (_canScroll() && (rectangle == null || !rectangle.contains(point)))
            {
                return base._hitTest(point, currentZLevel, prediction);
            }
            return _hitTestContent(new Point(_getScrollX() + point.x, _getScrollY() + point.y), currentZLevel, prediction);
        }

        /// <summary>
        /// Tests layers in reverse drawing order so the topmost item is found first: Front
        /// overlays, FrontOfPlot overlays, plot views, BackOfPlot overlays, then Back overlays,
        /// with the last-added plot first within each layer. Adorners are not tested, and the base
        /// class is tried only when nothing else hits.
        /// </summary>
        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            foreach (var overlayView in ArrayExtension.reverse(ArrayExtension.slice(_scrollableOverlayViews)))
            {
                var ht = overlayView._hitTest(point, currentZLevel, prediction);
                if (ht != null)
                {
                    return ht;
                }
            }
            foreach (var plotView in ArrayExtension.reverse(ArrayExtension.slice(_plotViewList)))
            {
                foreach (var overlayView in ArrayExtension.reverse(ArrayExtension.slice(plotView._getOverlayViews())))
                {
                    if (overlayView._getDefinition()._display != OverlayDisplay.FrontOfPlot)
                    {
                        continue;
                    }
                    var ht = overlayView._hitTest(point, currentZLevel, prediction);
                    if (ht != null)
                    {
                        return ht;
                    }
                }
            }
            foreach (var plotView in ArrayExtension.reverse(ArrayExtension.concat(_plotViewList)))
            {
                var ht = plotView._hitTest(point, currentZLevel, prediction);
                if (ht != null)
                {
                    return ht;
                }
            }
            foreach (var plotView in ArrayExtension.reverse(ArrayExtension.slice(_plotViewList)))
            {
                foreach (var overlayView in ArrayExtension.reverse(ArrayExtension.slice(plotView._getOverlayViews())))
                {
                    if (overlayView._getDefinition()._display != OverlayDisplay.BackOfPlot)
                    {
                        continue;
                    }
                    var hitTestResult = overlayView._hitTest(point, currentZLevel, prediction);
                    if (hitTestResult != null)
                    {
                        return hitTestResult;
                    }
                }
            }
            foreach (var overlayView in ArrayExtension.reverse(ArrayExtension.slice(_unscrollableOverlayViews)))
            {
                var hitTestResult = overlayView._hitTest(point, currentZLevel, prediction);
                if (hitTestResult != null)
                {
                    return hitTestResult;
                }
            }
            return base._hitTestContent(point, currentZLevel, prediction);
        }
    }
}
