/*
 * Renders the axes of a parallel coordinate chart inside a scrollable viewport. The viewport's
 * logical size grows as the owner view's horizontal and vertical view sizes fall below 1. Normal
 * passes draw every axis view in list order. A label pass instead builds a separate scroll-labels
 * render group, whose content callback calls the owner's _invokeBaseRenderContent with the same
 * context. Later redraws shift that group by the current scroll offsets and flush it. Hit testing
 * walks the axes from last to first before falling back to the base view.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.TypeScript;
    using System.CodeDom;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    
    
    public class _ParallelAxesView : _ScrollableView<IParallelCoordinateSystemView> {
        
        private readonly System.Collections.Generic.List<IParallelAxisView> axisViews;
        
        /// <summary>
        /// Stays null until a label pass gets a group back from createGroup; _redraw only
        /// repositions labels once it is set.
        /// </summary>
        private IReferenceGroupRenderEngineElement labelGroup;
        
        public _ParallelAxesView(IParallelCoordinateSystemView coordinateSystemView, System.Collections.Generic.List<IParallelAxisView> axisViews) : 
                base(coordinateSystemView) {
            this.axisViews = axisViews;
            this.labelGroup = null;
        }
        
        /// <summary>
        /// Divides the on-screen rectangle by the fraction of the chart shown. For example, a 400
        /// by 300 rectangle with horizontal view size 0.5 and vertical view size 1 gives a logical
        /// size of 800 by 300.
        /// </summary>
        public override ISize _getLogicSize() {
            IRectangle rectangle = this._getRectangle();
            double horizontalViewSize = this._ownerView._horizontalViewSize;
            double verticalViewSize = this._ownerView._verticalViewSize;
            return new GrapeCity.DataVisualization.Chart.Size((rectangle.width / horizontalViewSize), (rectangle.height / verticalViewSize));
        }
        
        public override bool _canScroll() {
            if (!base._canScroll()) {
                return false;
            }
            double horizontalViewSize = this._ownerView._horizontalViewSize;
            double verticalViewSize = this._ownerView._verticalViewSize;
            // Scrolling is offered only when at least one direction shows other than the full
            // chart; with both sizes exactly 1 the view stays fixed.
            if ((horizontalViewSize != 1)) {
                return true;
            }
            return (verticalViewSize != 1);
        }
        
        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context) {
            foreach (IParallelAxisView axisView in this.axisViews) {
                axisView._render(render, context);
            }
        }
        
        protected override void _redraw() {
            base._redraw();
            // Skipped before any label pass, or when the renderer returned no group. Otherwise the
            // labels follow the scroll position without being rendered again.
            if ((this.labelGroup != null)) {
                this.labelGroup.offsetX = this._getScrollX();
                this.labelGroup.offsetY = this._getScrollY();
                this.labelGroup.flush();
            }
        }
        
        protected override void _renderScrollableContent(IRender render, IRenderContext context) {
            // Labels go into their own group so they can be offset on scroll; non-label passes use
            // the base scrollable rendering.
            if (context._renderLabel) {
                ISize size;
                IRectangle rectangle;
                size = this._getLogicSize();
                rectangle = this._getViewport();
                this.RenderLabels(render, context, rectangle, size);
                return;
            }
            base._renderScrollableContent(render, context);
        }
        
        private void RenderLabels(IRender render, IRenderContext context, IRectangle viewport, ISize logicSize) {
            _ParallelAxesView.LabelRenderState state = new _ParallelAxesView.LabelRenderState();
            state.Owner = this;
            state.RenderContext = context;
            // The group spans the logical size, starts at the current scroll offsets, and draws
            // its content through the state object's callback.
            this.labelGroup = render.createGroup("scroll-labels", null, this._transform, viewport, logicSize.width, logicSize.height, this._getScrollX(), this._getScrollY(), new GrapeCity.DataVisualization.Chart.CallbackGroupContentDraw(state.RenderCreatedGroup));
            // When the renderer returns no group, labels are drawn once in a plain group with no
            // logical size or scroll offsets, and _redraw will not move them.
            if ((this.labelGroup == null)) {
                render.drawGroup("scroll-labels", null, this._transform, new GrapeCity.DataVisualization.Chart.CallbackGroupContentDraw(state.RenderDrawnGroup));
            }
        }
        
        protected override GrapeCity.DataVisualization.Chart.HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {
            if ((this.axisViews.Count > 0)) {
                // Walks the axes from last to first, so the axis drawn last, on top, wins the hit;
                // the first non-null result is returned.
                foreach (IParallelAxisView axisView in ArrayExtension.reverse<IParallelAxisView>(ArrayExtension.concat<IParallelAxisView>(this.axisViews))) {
                    GrapeCity.DataVisualization.Chart.HitTestResult hitTestResult = axisView._hitTest(point, currentZLevel, prediction);
                    if (hitTestResult != null) {
                        return hitTestResult;
                    }
                }
            }
            // Reached when there are no axes or none of them reports a hit.
            return base._hitTestContent(point, currentZLevel, prediction);
        }
        
        /// <summary>
        /// Carries the owner and render context into the group callbacks. Both callbacks do the
        /// same work, whichever drawing path the renderer took.
        /// </summary>
        private sealed class LabelRenderState {
            
            public _ParallelAxesView Owner;
            
            public IRenderContext RenderContext;
            
            public LabelRenderState() {
            }
            
            internal void RenderCreatedGroup(IRender render) {
                this.Owner._invokeBaseRenderContent(render, this.RenderContext);
            }
            
            internal void RenderDrawnGroup(IRender render) {
                this.Owner._invokeBaseRenderContent(render, this.RenderContext);
            }
        }
    }
}
