// attachment agent to donut series
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Lets a radial bar point view act as a donut attachment target: it reports the point's donut
    /// geometry and keeps the overlay item views that get attached to it.
    /// </summary>
    public class _CartesianRadialBarPointViewAttachmentAgent : _DonutAttachmentAgent
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so every call below works on the same
        /// point view.
        /// </summary>
        private readonly IBarRadialCartesianPointView _pointViewField;
        protected IBarRadialCartesianPointView _pointView()
        {
            return _pointViewField;
        }
        public override DonutAttachInfo donutAttachmentInfo(IQueryInterface obj)
        {
            // The query object is ignored: the info always describes the point view given to the
            // constructor, recomputed at each call so it follows that view's current layout.
            return this.createDonutAttachInfo(_pointView());
        }
        public _CartesianRadialBarPointViewAttachmentAgent(IBarRadialCartesianPointView pointView)
        {
            this._pointViewField = pointView;
        }
        public override void _onAttached(IOverlayItemView overlayItemView)
        {
            // The overlay view is stored in the point view's own list, so the point view knows
            // which overlay views belong to it.
            this._pointView()._overlayItemViews().push(overlayItemView);
        }
        private DonutAttachInfo createDonutAttachInfo(IBarRadialCartesianPointView pointView)
        {
            // With no point view there is no geometry to report, so the caller gets null rather
            // than an exception.
            if (pointView == null)
            {
                return null;
            }
            ICartesianGroupView groupView = pointView._getCartesianSeriesView()._getCartesianGroupView();
            DonutAttachInfo info = new DonutAttachInfo();
            // The info takes its values from this computed shape, not from the raw getter values
            // passed in.
            IDonutShape shape = pointView._calculateDonutShapeInfo(pointView._getCenter().x, pointView._getCenter().y, pointView._getRadius(), pointView._getInnerRadius(), pointView._getStartAngle(), pointView._getSweep());
            info.startAngle = shape.startAngle;
            info.radius = shape.radius;
            info.sweep = shape.sweepAngle;
            info.center = shape.center.clone();
            info.innerRadius = shape.innerRadius;
            // Axis swap and reversal come from the series' group view, so consumers can place
            // overlays the same way the plot is oriented.
            info.swapAxes = groupView._getCartesianPlotView()._swapAxes();
            info.xReversed = AnnotationLib._xReversed(groupView);
            info.yReversed = AnnotationLib._yReversed(groupView);
            return info;
        }
    }
}
