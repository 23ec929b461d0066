/*
 * Lays out, draws, scrolls and hit-tests a list of plot views together with their overlay views
 * inside a coordinate system view. Layout sorts each plot's Back and Front overlays into two
 * shared lists, which later drawing and hit testing depend on, so `_layoutInnerContent` must run
 * before `_draw` or `_hitTestContent` for those lists to be current. Drawing stacks layers as back
 * overlays, then per plot its BackOfPlot overlays, the plot and its FrontOfPlot overlays, then
 * adorners and front overlays. Hit testing walks the same layers from top to bottom. When labels
 * are rendered, content goes into render groups whose offsets track the scroll position and which
 * `flush` can rebuild from the displayable pipeline.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotListView<TOwnerView> : _ScrollableView<TOwnerView>, IPlotListView, IScrollableView, IFlushable where TOwnerView : ICoordinateSystemView
    {
        private readonly string className;
        /// <summary>
        /// Group created for scrolled label content. It stays null until a label render creates it,
        /// and `_redraw` moves it with the scroll position.
        /// </summary>
        private IReferenceGroupRenderEngineElement scrollLabelsGroup;
        /// <summary>
        /// Refilled on every layout with overlays whose display is Front, and drawn above all
        /// plots.
        /// </summary>
        private readonly List<IOverlayView> frontOverlayViews;
        /// <summary>
        /// Refilled on every layout with overlays whose display is Back, and drawn beneath all
        /// plots.
        /// </summary>
        private readonly List<IOverlayView> backOverlayViews;
        private readonly List<IPlotView> plotViews;
        /// <summary>
        /// Group that holds the output of `_displayablePipeLine`. While it is null, `flush` does
        /// nothing, `queryInterface` returns no IFlushable, and `_draw` flushes the pipeline
        /// directly.
        /// </summary>
        private IReferenceGroupRenderEngineElement displayGroup;
        /// <summary>
        /// Collects displayable items that are later drawn either into `displayGroup` or straight
        /// onto the render.
        /// </summary>
        protected readonly DisplayablePipeLine _displayablePipeLine;

        public _PlotListView(TOwnerView ownerView) : base(ownerView)
        {
            this.className = "gcdv-plots";
            this.plotViews = new List<IPlotView>();
            this.frontOverlayViews = new List<IOverlayView>();
            this.backOverlayViews = new List<IOverlayView>();
            this._displayablePipeLine = new DisplayablePipeLine();
        }

        public ICoordinateSystemView _getCoordinateSystemView()
        {
            return this._ownerView;
        }

        public IPlotView[] _getPlotViews()
        {
            return ArrayExtension.toArray(this.plotViews);
        }

        public void _addPlotView(IPlotView plotView)
        {
            ArrayExtension.push(this.plotViews, plotView);
        }

        /// <summary>
        /// Scrolling also needs the owner to zoom in on one axis. For example, when both view sizes
        /// are 1 the result is false.
        /// </summary>
        public override bool _canScroll()
        {
            if (!base._canScroll())
            {
                return false;
            }
            var ownerView = this._ownerView;
            if (ownerView._horizontalViewSize != 1)
            {
                return true;
            }
            return ownerView._verticalViewSize != 1;
        }

        /// <summary>
        /// Divides the view rectangle by the owner's view sizes. For example, a 400x300 rectangle
        /// with horizontal view size 2 and vertical view size 1 gives 200x300.
        /// </summary>
        public override ISize _getLogicSize()
        {
            var rectangle = this._getRectangle();
            var ownerView = this._ownerView;
            var horizontalViewSize = ownerView._horizontalViewSize;
            var verticalViewSize = ownerView._verticalViewSize;
            return new Size(rectangle.width / horizontalViewSize, rectangle.height / verticalViewSize);
        }

        /// <summary>
        /// Rendering is not repeated here. The existing groups get the current scroll offsets and
        /// are flushed so their content shifts.
        /// </summary>
        protected override void _redraw()
        {
            base._redraw();
            if (this.scrollLabelsGroup != null)
            {
                this.scrollLabelsGroup.offsetX = this._getScrollX();
                this.scrollLabelsGroup.offsetY = this._getScrollY();
                this.scrollLabelsGroup.flush();
            }
            if (this.displayGroup != null)
            {
                this.displayGroup.offsetX = this._getScrollX();
                this.displayGroup.offsetY = this._getScrollY();
                this.displayGroup.flush();
            }
        }

        /// <summary>
        /// Without label rendering the base class draws normally. With it, content goes into the
        /// groups created below, built over the viewport at logic size.
        /// </summary>
        protected override void _renderScrollableContent(IRender render, IRenderContext context)
        {
            if (!context._renderLabel)
            {
                base._renderScrollableContent(render, context);
                return;
            }
            var rectangle = this._getLogicSize();
            var viewport = this._getViewport();
            this.CreateScrollLabelsGroup(render, context, viewport, rectangle);
            if (context._renderLabel)
            {
                var size = this._getLogicSize();
                var bounds = this._getViewport();
                this.CreateDisplayGroup(render, context, bounds, size);
            }
        }

        /// <summary>
        /// While labels render, the display group is rebuilt over the plot area's rectangle at its
        /// full size, outside the scrolled content.
        /// </summary>
        protected override void _renderNonScrollableContent(IRender render, IRenderContext context)
        {
            base._renderNonScrollableContent(render, context);
            if (context._renderLabel)
            {
                var definition = this._ownerView._getLayoutView()._getPlotAreaView()._getRectangle();
                var size = definition.size;
                this.CreateDisplayGroup(render, context, definition, size);
            }
        }

        /// <summary>
        /// The callback passed to `createGroup` draws the labels when the render fills the group.
        /// If the render returns no group, `drawGroup` draws the same content at once without a
        /// group, and `scrollLabelsGroup` stays null.
        /// </summary>
        private void CreateScrollLabelsGroup(IRender render, IRenderContext context, IRectangle bounds, ISize size)
        {
            var labelsContext = new ScrollLabelsContext();
            labelsContext.owner = this;
            labelsContext.renderContext = context;
            // The group is sized to the logic size and starts at the current scroll offsets. This
            // keeps it in step with `_redraw`.
            this.scrollLabelsGroup = render.createGroup("scroll-labels", null, this._transform, bounds, size.width, size.height, this._getScrollX(), this._getScrollY(), new CallbackGroupContentDraw(labelsContext.DrawScrollLabels));
            if (this.scrollLabelsGroup == null)
            {
                render.drawGroup("scroll-labels", null, this._transform, new CallbackGroupContentDraw(labelsContext.DrawLabelsLayer));
            }
        }

        /// <summary>
        /// The group's content comes from `_displayablePipeLine` through the callback, using the
        /// render context captured here. The field is replaced on every call.
        /// </summary>
        private void CreateDisplayGroup(IRender render, IRenderContext context, IRectangle bounds, ISize size)
        {
            var drawContext = new DisplayDrawContext();
            drawContext.owner = this;
            drawContext.renderContext = context;
            this.displayGroup = render.createGroup(this.className + "-display", null, this._transform, bounds, size.width, size.height, this._getScrollX(), this._getScrollY(), new CallbackGroupContentDraw(drawContext.DrawDisplayPipeline));
        }

        /// <summary>
        /// Negative width or height is clamped to zero on a clone, so the caller's rectangle keeps
        /// its values.
        /// </summary>
        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            rectangle = rectangle.clone();
            if (rectangle.width < 0)
            {
                rectangle.width = 0;
            }
            if (rectangle.height < 0)
            {
                rectangle.height = 0;
            }
            var plotRectangle = rectangle;
            var ownerView = this._ownerView;
            // For a scrollable non-Xy owner, plots are laid out at the logic size rather than the
            // visible size. Xy owners always use the visible rectangle.
            if (ownerView._getDefinition()._type != "Xy" && this._canScroll())
            {
                var size = this._getLogicSize();
                plotRectangle = rectangle.clone();
                plotRectangle.width = size.width;
                plotRectangle.height = size.height;
            }
            // Clearing both lists first keeps overlays from earlier layouts from piling up.
            ArrayExtension.setLength(this.frontOverlayViews, 0);
            ArrayExtension.setLength(this.backOverlayViews, 0);
            foreach (var plotView in this.plotViews)
            {
                plotView._layout(render, plotRectangle, context);
                foreach (var overlayView in plotView._getOverlayViews())
                {
                    var display = overlayView._getDefinition()._display;
                    // Only Back and Front overlays are collected here. FrontOfPlot and BackOfPlot
                    // overlays stay with their plot and are found again in `_draw` and
                    // `_hitTestContent`. Every overlay is laid out whatever its display value.
                    switch (display)
                    {
                        case OverlayDisplay.Back:
                            ArrayExtension.push(this.backOverlayViews, overlayView);
                            break;
                        case OverlayDisplay.Front:
                            ArrayExtension.push(this.frontOverlayViews, overlayView);
                            break;
                    }
                    overlayView._layout(render, context);
                }
            }
        }

        protected override string _getClassName()
        {
            return this.className;
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._renderInnerContent(render, rectangle, context);
            this._draw(render, context);
        }

        /// <summary>
        /// Renders the overlays in list order, so later entries are drawn over earlier ones.
        /// </summary>
        protected void _drawOverlayViews(List<IOverlayView> overlayViews, IRender render, IRenderContext context)
        {
            foreach (var overlayView in overlayViews)
            {
                overlayView._render(render, context);
            }
        }

        /// <summary>
        /// Draws in bottom-to-top order, and `_hitTestContent` follows the same order in reverse.
        /// When labels render, plots themselves are skipped and only overlays and the pipeline are
        /// drawn.
        /// </summary>
        public void _draw(IRender render, IRenderContext context)
        {
            var renderLabel = context._renderLabel;
            this._drawOverlayViews(this.backOverlayViews, render, context);
            foreach (var plotView in this.plotViews)
            {
                // A fresh list per plot holds its FrontOfPlot overlays until the plot has been
                // drawn. BackOfPlot overlays are rendered at once, beneath the plot.
                var overlayViews = new List<IOverlayView>();
                foreach (var overlayView in plotView._getOverlayViews())
                {
                    switch (overlayView._getDefinition()._display)
                    {
                        case OverlayDisplay.FrontOfPlot:
                            ArrayExtension.push(overlayViews, overlayView);
                            break;
                        case OverlayDisplay.BackOfPlot:
                            overlayView._render(render, context);
                            break;
                    }
                }
                if (!renderLabel)
                {
                    plotView._render(render, context);
                }
                this._drawOverlayViews(overlayViews, render, context);
            }

            // In a label pass the adorner step is skipped. The pipeline is flushed here only when
            // no display group exists; otherwise the group's callback or `flush` draws it.
            if (renderLabel)
            {
                this._drawOverlayViews(this.frontOverlayViews, render, context);
                if (this.displayGroup == null)
                {
                    this._displayablePipeLine._flush(render, context);
                }
                return;
            }

            var ownerView = this._ownerView;
            // The definition's selected style decides whether adorners are shown, unless the
            // render context carries a selected style of its own, which then takes precedence.
            var adorners = ownerView._getDefinition()._dvConfigOption.selectedStyle.adorners;
            if (context.apiSelectedStyle != null)
            {
                adorners = context.apiSelectedStyle.adorners;
            }
            if (adorners)
            {
                var plugins = new List<IConfigPluginOption>();
                var pluginCollection = this._getCoordinateSystemView()._getLayoutView()._getDefinition()._pluginCollection;
                // Asks the built-in builders for the "Dot" adorner render with an empty plugin
                // list. When none is returned, no adorners are drawn.
                var adornerRender = _BuildInAdornerRenderBuilderCollection._defaultBuildInAdornerRenderBuilders()._adornerRender("Dot", plugins, pluginCollection);
                if (adornerRender != null)
                {
                    foreach (var plotView in this.plotViews)
                    {
                        foreach (var adornerSelectingView in plotView._getAdornerSelectingViews())
                        {
                            // Each adorner draw is wrapped in its own transform save and restore,
                            // so transform changes cannot carry into the next one.
                            render.beginTransform();
                            adornerRender.render(render, adornerSelectingView._getAdornerLocations());
                            render.restoreTransform();
                        }
                    }
                }
            }
            this._drawOverlayViews(this.frontOverlayViews, render, context);
        }

        /// <summary>
        /// Always false, so this view never claims a point on its own through this method.
        /// </summary>
        public bool _contains(IPoint point)
        {
            return false;
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool _cutOff()
        {
            return false;
        }

        /// <summary>
        /// IFlushable is offered only when `flush` could do work: a display group exists and a
        /// render can be obtained from the plot area's view. Otherwise callers get null.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IDisplayablePipeLine")
            {
                return this._displayablePipeLine;
            }
            if (name == "IFlushable")
            {
                if (this.displayGroup == null)
                {
                    return null;
                }
                var ownerView = this._ownerView;
                if (_DvViewUtility._render(ownerView._getLayoutView()._getPlotAreaView()._getDvView()) == null)
                {
                    return null;
                }
                return this;
            }
            return base.queryInterface(name);
        }

        public IReferenceGroupRenderEngineElement referenceGroupElement
        {
            get
            {
                return this.displayGroup;
            }
        }

        /// <summary>
        /// Rebuilds the display group's content in place. Inside the reference group it removes all
        /// current children, applies the group's style, flushes the pipeline with a new render
        /// context, then marks the group dirty and flushes it.
        /// </summary>
        public void flush()
        {
            if (this.displayGroup == null)
            {
                return;
            }
            var ownerView = this._ownerView;
            var render = _DvViewUtility._render(ownerView._getLayoutView()._getPlotAreaView()._getDvView());
            if (render == null)
            {
                return;
            }
            render.startReferenceGroup(this.displayGroup);
            // Removes every existing child from index 0, so the pipeline's output replaces the old
            // content instead of adding to it.
            ArrayExtension.splice(this.displayGroup.children, 0, this.displayGroup.children.Count);
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, this.displayGroup.styleContext);
            var context = new _RenderContext();
            this._displayablePipeLine._flush(render, context);
            render.restoreTransform();
            render.endReferenceGroup();
            this.displayGroup.dirty();
            this.displayGroup.flush();
        }

        /// <summary>
        /// Only views on the current z level are tested. When the view cannot scroll, or the point
        /// lies inside its rectangle, the point is moved into content coordinates. For example, a
        /// point at (10, 20) with scroll (50, 0) is tested at (60, 20). A scrollable view hit
        /// outside its rectangle goes to the base test with the point unchanged.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel != currentZLevel)
            {
                return null;
            }
            var rectangle = this._getRectangle();
            if (!this._canScroll() || (rectangle != null && rectangle.contains(point)))
            {
                return this._hitTestContent(new Point(this._getScrollX() + point.x, this._getScrollY() + point.y), currentZLevel, prediction);
            }
            return base._hitTest(point, currentZLevel, prediction);
        }

        /// <summary>
        /// Tests layers from top to bottom, the reverse of `_draw`: front overlays, each plot's
        /// FrontOfPlot overlays, the plots, each plot's BackOfPlot overlays, back overlays, then
        /// the base content. The first non-null result wins. Within each layer, later entries are
        /// tested first because they were drawn on top.
        /// </summary>
        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult result;
            foreach (var overlayView in ArrayExtension.reverse(ArrayExtension.slice(this.frontOverlayViews)))
            {
                result = overlayView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            foreach (var plotView in ArrayExtension.reverse(ArrayExtension.slice(this.plotViews)))
            {
                foreach (var overlayView in ArrayExtension.reverse(ArrayExtension.slice(plotView._getOverlayViews())))
                {
                    if (overlayView._getDefinition()._display != OverlayDisplay.FrontOfPlot)
                    {
                        continue;
                    }
                    result = overlayView._hitTest(point, currentZLevel, prediction);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            foreach (var plotView in ArrayExtension.reverse(ArrayExtension.concat(this.plotViews)))
            {
                result = plotView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            foreach (var plotView in ArrayExtension.reverse(ArrayExtension.slice(this.plotViews)))
            {
                foreach (var overlayView in ArrayExtension.reverse(ArrayExtension.slice(plotView._getOverlayViews())))
                {
                    if (overlayView._getDefinition()._display != OverlayDisplay.BackOfPlot)
                    {
                        continue;
                    }
                    result = overlayView._hitTest(point, currentZLevel, prediction);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            foreach (var overlayView in ArrayExtension.reverse(ArrayExtension.slice(this.backOverlayViews)))
            {
                result = overlayView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            return base._hitTestContent(point, currentZLevel, prediction);
        }

        /// <summary>
        /// Captures the owner and render context, so a drawing callback that takes only a render
        /// can still reach both.
        /// </summary>
        private sealed class ScrollLabelsContext
        {
            public _PlotListView<TOwnerView> owner;
            public IRenderContext renderContext;

            /// <summary>
            /// Fills the scroll-labels group through the owner's `_invokeBaseRenderContent`, using
            /// the context captured when the group was created.
            /// </summary>
            internal void DrawScrollLabels(IRender render)
            {
                this.owner._invokeBaseRenderContent(render, this.renderContext);
            }

            /// <summary>
            /// Used when no group could be created. It makes the same call as `DrawScrollLabels`,
            /// but `drawGroup` runs it at once.
            /// </summary>
            internal void DrawLabelsLayer(IRender render)
            {
                this.owner._invokeBaseRenderContent(render, this.renderContext);
            }
        }

        /// <summary>
        /// Captures the owner and render context for the display group's content callback.
        /// </summary>
        private sealed class DisplayDrawContext
        {
            public _PlotListView<TOwnerView> owner;
            public IRenderContext renderContext;

            /// <summary>
            /// Draws the owner's displayable pipeline into the group, using the context captured
            /// when the group was created.
            /// </summary>
            internal void DrawDisplayPipeline(IRender render)
            {
                this.owner._displayablePipeLine._flush(render, this.renderContext);
            }
        }
    }
}
