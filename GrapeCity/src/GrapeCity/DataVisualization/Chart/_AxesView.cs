/*
 * Collects the axis views for one orientation of a coordinate system view and treats them as a
 * single scrollable region. Axes are registered with _add, drawn in add order by
 * _renderInnerContent and hit-tested in reverse order. _getLogicSize divides the visible rectangle
 * by the coordinate system's view sizes to get the full scrollable extent. In the label pass, the
 * scrolled content goes into a reference group, and _redraw moves that group to the current scroll
 * position.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AxesView : _ScrollableView<ICoordinateSystemView>
    {
        private readonly Orientation _orientation;
        private readonly List<IAxisView> _axisViewList;
        private IReferenceGroupRenderEngineElement _referenceGroup;
        public Orientation _axisOrientation() { return _orientation; }
        public ICoordinateSystemView _coordinateSystemView() { return _ownerView; }
        public List<IAxisView> _axisViews() { return _axisViewList; }
        public _AxesView(ICoordinateSystemView coordinateSystemView, Orientation axisOrientation) : base(coordinateSystemView)
        {
            _orientation = axisOrientation;
            _axisViewList = new List<IAxisView>();
        }
        /// <summary>
        /// A view size of 1 means nothing is scrolled off along that direction. A radial system can
        /// scroll when either direction differs from 1. Any other system checks only the direction
        /// matching this view's orientation.
        /// </summary>
        public override bool _canScroll()
        {
            if (!base._canScroll()) return false;
            var coordinateSystemView = _coordinateSystemView();
            var horizontalViewSize = coordinateSystemView._horizontalViewSize;
            var verticalViewSize = coordinateSystemView._verticalViewSize;
            if (coordinateSystemView._getDefinition()._type == "CartesianRadial")
            {
                return horizontalViewSize != 1 || verticalViewSize != 1;
            }
            if (_axisOrientation() == Orientation.Horizontal)
            {
                return horizontalViewSize != 1;
            }
            return verticalViewSize != 1;
        }
        public void _add(IAxisView axisView) { _axisViewList.push(axisView); }
        public void _clear() { _axisViewList.splice(0); }
        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var axisViews = _axisViews();
            for (var i = 0; i < axisViews.Count; i++)
            {
                axisViews[i]._render(render, context);
            }
        }
        /// <summary>
        /// For example, with a 400-wide rectangle and a horizontal view size of 0.5, the logical
        /// width is 800, twice the visible area. CartesianXy scales only the dimension matching
        /// this view's orientation, while other systems scale both.
        /// </summary>
        public override ISize _getLogicSize()
        {
            var rect = _getRectangle();
            var coordinateSystemView = _coordinateSystemView();
            var horizontalViewSize = coordinateSystemView._horizontalViewSize;
            var verticalViewSize = coordinateSystemView._verticalViewSize;
            if (coordinateSystemView._getDefinition()._type == "CartesianXy")
            {
                if (_axisOrientation() == Orientation.Horizontal)
                {
                    return new Size(rect.width / horizontalViewSize, rect.height);
                }
                return new Size(rect.width, rect.height / verticalViewSize);
            }
            return new Size(rect.width / horizontalViewSize, rect.height / verticalViewSize);
        }
        /// <summary>
        /// This only updates the group's offsets and flushes it, so the labels follow the current
        /// scroll position. It does nothing unless the label pass created a group.
        /// </summary>
        protected override void _redraw()
        {
            base._redraw();
            if (_referenceGroup != null)
            {
                _referenceGroup.offsetX = _getScrollX();
                _referenceGroup.offsetY = _getScrollY();
                _referenceGroup.flush();
            }
        }
        /// <summary>
        /// Only the label pass goes through the scroll group. Other passes use the base scrollable
        /// rendering.
        /// </summary>
        protected override void _renderScrollableContent(IRender render, IRenderContext context)
        {
            if (context._renderLabel)
            {
                var logicSize = _getLogicSize();
                var viewport = _getViewport();
                _AxesView__renderScrollableContent(render, context, viewport, logicSize);
                return;
            }
            base._renderScrollableContent(render, context);
        }
        private void _AxesView__renderScrollableContent(IRender render, IRenderContext context, IRectangle viewport, ISize logicSize)
        {
            // The group receives the viewport, logical size and current scroll offsets, and it
            // draws the base content into itself.
            this._referenceGroup = render.createGroup("scroll-labels", null, _transform, viewport, logicSize.width, logicSize.height, _getScrollX(), _getScrollY(), (IRender groupRender) => { this._invokeBaseRenderContent(groupRender, context); });
            // When no group is created, the content is drawn once with the transform alone, and
            // _redraw later skips the offset update.
            if (this._referenceGroup == null)
                render.drawGroup("scroll-labels", null, this._transform, (IRender groupRender) => { this._invokeBaseRenderContent(groupRender, context); });
        }
        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult innerHitTestResult = null;
            var axisViews = _axisViews();
            // With no axes, hit-testing goes directly to the base content.
            if (axisViews.Count <= 0) return base._hitTestContent(point, currentZLevel, prediction);
            // Axes are tried in reverse of add order, so the axis drawn last, which sits on top,
            // wins. The first non-null result ends the search.
            foreach (var axisView in axisViews.concat().reverse())
            {
                innerHitTestResult = axisView._hitTest(point, currentZLevel, prediction);
                if (innerHitTestResult != null)
                {
                    return innerHitTestResult;
                }
            }
            return base._hitTestContent(point, currentZLevel, prediction);
        }
    }
}
