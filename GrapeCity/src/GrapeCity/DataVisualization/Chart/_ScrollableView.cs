/*
 * Draws content inside a viewport that can be shifted by horizontal and vertical scroll offsets.
 * When _canScroll allows it, _drawView wraps drawing in a "scroll-viewport" group built from the
 * view rectangle. It asks the renderer for a "scroll-content" group sized by _getLogicSize and
 * offset by the current scroll values. That group is kept so _scrollTo can later move and flush it
 * through _redraw without a full re-render. Layout resets both offsets to zero, and hit testing
 * adds them to the incoming point before testing content.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @hidden 
     */
    public abstract class _ScrollableView<TOwnerView> : _BorderedRectangleView<TOwnerView>, IScrollableView where TOwnerView : IView
    {
        public _ScrollableView(TOwnerView ownerView) : base(ownerView)
        {
            this._scrollX = 0d;
            this._scrollY = 0d;
        }

        public virtual bool _canScroll()
        {
            return true;
        }

        protected virtual void _redraw()
        {
            // Does nothing until a draw has produced a content group, or when the renderer
            // returned none; new offsets then only take effect on the next draw.
            if (this._contentGroup != null)
            {
                this._contentGroup.offsetX = this._scrollX;
                this._contentGroup.offsetY = this._scrollY;

                this._contentGroup.flush();
            }
        }

        protected IRectangle _getViewport()
        {
            return this._getRectangle();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);

            // Reset after base layout, so every fresh layout starts unscrolled.
            this._scrollX = 0;
            this._scrollY = 0;
        }

        protected virtual void _renderScrollableContent(IRender render, IRenderContext context)
        {
            var context2 = context;

            var size = this._getLogicSize();

            var viewport = this._getViewport();

            // The callback draws the real content through _invokeBaseRenderContent, and the
            // returned group is kept for _redraw.
            this._contentGroup = render.createGroup("scroll-content", null, this._transform,
                viewport, size.width, size.height,
                this._scrollX, this._scrollY,

                (render2) =>
                {
                    this._invokeBaseRenderContent(render2, context2);
                });

            if (this._contentGroup == null)
            {
                // A renderer that returns no group gets a plain group without viewport or offsets,
                // so scrolling then has no visible effect.
                render.drawGroup("scroll-content", null, this._transform, (render2) =>
                {
                    this._invokeBaseRenderContent(render2, context2);
                });
            }
        }

        protected virtual void _renderNonScrollableContent(IRender render, IRenderContext context)
        {
            this._invokeBaseRenderContent(render, context);
        }

        protected void _invokeBaseRenderContent(IRender render, IRenderContext context)
        {
            // Calls the base _drawView directly and skips this class's override, which would
            // otherwise wrap the content again and recurse.
            base._drawView(render, context);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            var context2 = context;

            if (this._canScroll())
            {
                var rect = this._getRectangle();

                var rectRegion = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height);

                render.drawGroup("scroll-viewport", rectRegion, null, (render2) =>
                {
                    this._renderScrollableContent(render2, context2);
                });
            }
            else
            {
                this._renderNonScrollableContent(render, context);
            }
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            var rect = default(IRectangle);

            // Only a view on the current z-level answers; any other level returns null.
            switch (this._zLevel == currentZLevel)
            {
                case true:
                    rect = this._getRectangle();

                    if (rect != null && rect.contains(point))
                    {
                        // Points inside the rectangle are shifted by the scroll offsets, so
                        // (10,20) with scroll (5,0) is tested as (15,20).
                        return this._hitTestContent(new Point(this._scrollX + point.x, this._scrollY + point.y), currentZLevel, prediction);
                    }

                    // Points outside the rectangle, or with no rectangle, go to the base test
                    // unshifted.
                    return base._hitTest(point, currentZLevel, prediction);
            }

            return null;
        }

        protected virtual HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            return base._hitTest(point, currentZLevel, prediction);
        }

        public double _getScrollX()
        {
            return this._scrollX;
        }

        public double _getScrollY()
        {
            return this._scrollY;
        }

        public void _scrollTo(double x, double y)
        {
            bool isChanged = false;

            // Each axis changes only if its value differs and _canScroll permits it; _redraw then
            // runs once, and only if either axis changed.
            switch (this._scrollX != x)
            {
                case true:
                    switch (this._canScroll())
                    {
                        case true:
                            this._scrollX = x;
                            isChanged = true;
                            break;
                    }
                    break;
            }

            switch (this._scrollY != y)
            {
                case true:
                    switch (this._canScroll())
                    {
                        case true:
                            this._scrollY = y;
                            isChanged = true;
                            break;
                    }
                    break;
            }

            switch (isChanged)
            {
                case true:
                    this._redraw();
                    break;
            }
        }

        private double _scrollX;
        private double _scrollY;

        /// <summary>
        /// Size of the whole content, passed to the renderer as the scroll-content group's width
        /// and height.
        /// </summary>
        public abstract ISize _getLogicSize();

        /// <summary>
        /// Replaced on every scrollable draw. It is null before the first draw and whenever the
        /// renderer declined to create a group.
        /// </summary>
        private IReferenceGroupRenderEngineElement _contentGroup;
    }
}
