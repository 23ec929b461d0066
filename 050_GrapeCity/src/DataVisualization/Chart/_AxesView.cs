/*
 * Keeps an ordered list of axis views for one coordinate system view and one orientation, draws
 * and hit-tests them, and makes them scroll when the coordinate system's view sizes differ from 1.
 * Axis views are appended with _add and emptied with _clear. _renderInnerContent draws them in
 * list order, while _hitTestContent probes them in reverse order. _canScroll and _getLogicSize
 * both read the horizontal and vertical view sizes, and the label pass renders into a scroll group
 * whose offsets _redraw later updates from the current scroll position.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class _AxesView : _ScrollableView<ICoordinateSystemView>
    {
        private readonly Orientation orientation;
        private readonly List<IAxisView> axisViewList;
        /// <summary>
        /// Set by each label pass in _renderLabelGroup; stays null until then, or when the render
        /// cannot create a scroll group, and _redraw skips it while null.
        /// </summary>
        private global::GrapeCity.DataVisualization.Chart.IReferenceGroupRenderEngineElement labelGroup;
        public global::GrapeCity.DataVisualization.Chart.Orientation _axisOrientation()
        {
            return this.orientation;
        }
        public global::GrapeCity.DataVisualization.Chart.ICoordinateSystemView _coordinateSystemView()
        {
            return base._ownerView;
        }
        public global::System.Collections.Generic.List<global::GrapeCity.DataVisualization.Chart.IAxisView> _axisViews()
        {
            return this.axisViewList;
        }
        public _AxesView(global::GrapeCity.DataVisualization.Chart.ICoordinateSystemView coordinateSystemView, global::GrapeCity.DataVisualization.Chart.Orientation axisOrientation) :
                base(coordinateSystemView)
        {
            this.orientation = axisOrientation;
            this.axisViewList = new global::System.Collections.Generic.List<global::GrapeCity.DataVisualization.Chart.IAxisView>();
        }
        public override bool _canScroll()
        {
            // The base class can veto scrolling before the view sizes are checked.
            if (!base._canScroll()) {
                return false;
            }
            global::GrapeCity.DataVisualization.Chart.ICoordinateSystemView cs = this._coordinateSystemView();
            var h = cs._horizontalViewSize;
            var v = cs._verticalViewSize;
            // Radial systems scroll if either size differs from 1; otherwise only the size
            // matching this orientation counts, e.g. h = 0.5, v = 1 gives true for X axes and
            // false for Y axes.
            if (cs._getDefinition()._type == "CartesianRadial") {
                return (h != 1) || (v != 1);
            }
            if (this._axisOrientation() == global::GrapeCity.DataVisualization.Chart.Orientation.X) {
                return (h != 1);
            }
            else {
                return (v != 1);
            }
        }
        public void _add(global::GrapeCity.DataVisualization.Chart.IAxisView axisView)
        {
            // Appends without checking duplicates, so insertion order is the drawing order.
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(this.axisViewList, axisView);
        }
        public void _clear()
        {
            // Empties the list in place rather than replacing it; the field is readonly and
            // _axisViews returns this same instance.
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.splice(this.axisViewList, 0);
        }
        protected override void _renderInnerContent(global::GrapeCity.DataVisualization.Chart.IRender render, global::GrapeCity.DataVisualization.Chart.IRectangle rectangle, global::GrapeCity.DataVisualization.Chart.IRenderContext context)
        {
            var axisViews = this._axisViews();
            for (int i = 0; i < axisViews.Count; i++) {
                global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(axisViews, i)._render(render, context);
            }
        }
        public override global::GrapeCity.DataVisualization.Chart.ISize _getLogicSize()
        {
            var bounds = this._getRectangle();
            var cs_1 = this._coordinateSystemView();
            var h_1 = cs_1._horizontalViewSize;
            var v_1 = cs_1._verticalViewSize;
            // For CartesianXy only the dimension along this orientation is scaled, e.g. width 400
            // with h = 0.5 gives a logical width of 800 and the bounds height unchanged.
            if ((cs_1._getDefinition()._type == "CartesianXy")) {
                if (this._axisOrientation() == global::GrapeCity.DataVisualization.Chart.Orientation.X) {
                    return new global::GrapeCity.DataVisualization.Chart.Size(bounds.width / h_1, bounds.height);
                }
                else {
                    return new global::GrapeCity.DataVisualization.Chart.Size(bounds.width, bounds.height / v_1);
                }
            }
            // Every other type scales both dimensions.
            return new global::GrapeCity.DataVisualization.Chart.Size(bounds.width / h_1, bounds.height / v_1);
        }
        protected override void _redraw()
        {
            base._redraw();
            // Moves the existing label group to the new scroll position and flushes it, rather
            // than rendering the labels again.
            if (this.labelGroup != null) {
                this.labelGroup.offsetX = this._getScrollX();
                this.labelGroup.offsetY = this._getScrollY();
                this.labelGroup.flush();
            }
        }
        protected override void _renderScrollableContent(global::GrapeCity.DataVisualization.Chart.IRender render, global::GrapeCity.DataVisualization.Chart.IRenderContext context)
        {
            // Labels go into their own scrollable group; other passes use the base scrollable
            // rendering.
            if (context._renderLabel) {
                var logicSize = this._getLogicSize();
                var viewport = this._getViewport();
                this._renderLabelGroup(render, context, viewport, logicSize);
            }
            else {
                base._renderScrollableContent(render, context);
            }
        }
        private void _renderLabelGroup(global::GrapeCity.DataVisualization.Chart.IRender render, global::GrapeCity.DataVisualization.Chart.IRenderContext context, global::GrapeCity.DataVisualization.Chart.IRectangle viewport, global::GrapeCity.DataVisualization.Chart.ISize logicSize)
        {
            // The group is given the viewport, the logical size and the current scroll offsets,
            // and its callback fills it with the base content.
            this.labelGroup = render.createGroup("scroll-labels", null, this._transform, viewport, logicSize.width, logicSize.height, this._getScrollX(), this._getScrollY(), (@group) =>
            {
                this._invokeBaseRenderContent(@group, context);
            }
            );
            // If no scroll group could be created, the content is drawn in a plain group with no
            // viewport or offsets, and labelGroup stays null.
            if (this.labelGroup == null) {
                render.drawGroup("scroll-labels", null, this._transform, (@group_1) =>
                {
                    this._invokeBaseRenderContent(@group_1, context);
                }
                );
            }
        }
        protected override global::GrapeCity.DataVisualization.Chart.HitTestResult _hitTestContent(global::GrapeCity.DataVisualization.Chart.IPoint point, int currentZLevel, global::GrapeCity.DataVisualization.Chart.IPrediction<global::GrapeCity.DataVisualization.Chart.HitTestResult> prediction)
        {
            var axisViews = this._axisViews();
            if (axisViews.Count > 0) {
                var result_1 = default(global::GrapeCity.DataVisualization.Chart.HitTestResult);
                // concat works on a copy, so reversing it leaves the stored order intact; axis
                // views are probed in the reverse of drawing order and the first non-null result
                // wins.
                foreach (var axisView in global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse(global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat(axisViews))) {
                    result_1 = axisView._hitTest(point, currentZLevel, prediction);
                    if (result_1 != null) {
                        return result_1;
                    }
                }
                // If no axis view returns a hit, the base hit test decides.
                return base._hitTestContent(point, currentZLevel, prediction);
            }
            else {
                return base._hitTestContent(point, currentZLevel, prediction);
            }
        }
    }
}
