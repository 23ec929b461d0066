/*
 * Wraps a bordered view's drawing so its content can be shifted by scroll offsets inside a clipped
 * viewport. _drawView clips to the view rectangle, then renders the content into a retained group
 * sized by _getLogicSize and offset by _scrollX and _scrollY. _scrollTo changes those offsets and
 * redraws by moving the retained group. Layout resets both offsets to 0. Hit tests inside the
 * rectangle add the offsets to the point before calling _hitTestContent, which subclasses
 * override.
 */
namespace GrapeCity.DataVisualization.Chart {
    public abstract class _ScrollableView<TOwnerView> : _BorderedRectangleView<TOwnerView>, IScrollableView
        where TOwnerView : IView {
        private double _scrollX;
        private double _scrollY;
        /// <summary>
        /// Holds the last group created by _renderScrollableContent. _redraw moves this group
        /// instead of re-rendering it.
        /// </summary>
        private IReferenceGroupRenderEngineElement _contentGroup;

        public _ScrollableView(TOwnerView ownerView) :
            base(ownerView) {
            this._scrollX = 0;
            this._scrollY = 0;
        }

        // return false to disable scrolling. Usually no need to override this. Internal use.
        public virtual bool _canScroll() {
            return true;
        }

        /// <summary>
        /// Does nothing when no group was created, such as before the first draw or when
        /// createGroup returned null.
        /// </summary>
        protected virtual void _redraw() {
            if (this._contentGroup != null) {
                this._contentGroup.offsetX = this._scrollX;
                this._contentGroup.offsetY = this._scrollY;
                this._contentGroup.flush();
            }
        }

        protected IRectangle _getViewport() {
            return this._getRectangle();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
            base._layoutContent(render, rectangle, context);

            // reset scroll to 0.
            this._scrollX = 0;
            this._scrollY = 0;
        }

        protected virtual void _renderScrollableContent(IRender render, IRenderContext context) {
            var size = this._getLogicSize();
            var viewport = this._getViewport();
            // The group spans the full logic size, is clipped to the viewport, and starts at the
            // current scroll offsets.
            this._contentGroup = render.createGroup(
                "scroll-content",
                null, this._transform, viewport,
                size.width, size.height, this._scrollX, this._scrollY,
                new CallbackGroupContentDraw((r) => {
                    this._invokeBaseRenderContent(r, context);
                }));
            // When the renderer creates no group, the content is drawn in a plain group with no
            // viewport or offsets, so it appears unscrolled.
            if (this._contentGroup == null) {
                render.drawGroup(
                    "scroll-content",
                    null, this._transform,
                    new CallbackGroupContentDraw((r) => {
                        this._invokeBaseRenderContent(r, context);
                    }));
            }
        }
        protected virtual void _renderNonScrollableContent(IRender render, IRenderContext context) {
            this._invokeBaseRenderContent(render, context);
        }

        /// <summary>
        /// Calls the base _drawView directly, skipping this class's override. Calling
        /// this._drawView instead would wrap the content again and recurse without end.
        /// </summary>
        protected void _invokeBaseRenderContent(IRender render, IRenderContext context) {
            base._drawView(render, context);
        }

        #region draw

        protected override void _drawView(IRender render, IRenderContext context) {
            if (this._canScroll()) {
                var rect = this._getRectangle();
                // prevent content painting outside plot area.
                var region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height);
                render.drawGroup(
                    "scroll-viewport", 
                    region, null, 
                    new CallbackGroupContentDraw((r) => {
                        this._renderScrollableContent(r, context);
                    }));
            }
            else {
                this._renderNonScrollableContent(render, context);
            }
        }
        #endregion

        #region element operation       
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {
            // A view on another z-level never matches, even when the point lies inside it.
            if (this._zLevel != currentZLevel) {
                return null;
            }
            else {
                var rect = this._getRectangle();
                if (rect != null && rect.contains(point)) {
                    // Example: with _scrollX = 20, a hit at x = 5 is tested at content x = 25.
                    return this._hitTestContent(new Point(this._scrollX + point.x, this._scrollY + point.y), currentZLevel, prediction);
                }
            }

            return base._hitTest(point, currentZLevel, prediction);
        }

        //subclass should override to respond
        protected virtual HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {
            return base._hitTest(point, currentZLevel, prediction);
        }

        #endregion

        #region scroll

        // non-chainable
        public double _getScrollX() {
            return this._scrollX;
        }

        // non-chainable
        public double _getScrollY() {
            return this._scrollY;
        }

        /// <summary>
        /// Offsets are stored as given, with no clamping to the logic size. A redraw happens only
        /// when at least one offset actually changes.
        /// </summary>
        public void _scrollTo(double x, double y) {
            if (!this._canScroll()) {
                return;
            }

            var changed = false;

            if (this._scrollX != x) {
                this._scrollX = x;
                changed = true;
            }

            if (this._scrollY != y) {
                this._scrollY = y;
                changed = true;
            }

            if (changed) {
                this._redraw();
            }
        }
        #endregion
        public abstract ISize _getLogicSize();
    }
}
