/*
 * Builds the donut-shaped geometry needed to attach an overlay item to a radial bar point in a
 * Cartesian chart. The concrete agent holds one point view. When asked for attachment info, it has
 * that view compute its donut shape from its center, radii, start angle and sweep. It then copies
 * that shape, plus the plot's axis-swap and axis-reversal flags, into a DonutAttachInfo. Attached
 * overlay item views are pushed onto the point view's own overlay list, while the abstract base
 * reports the "donut" type and accepts every object.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianRadialBarPointViewAttachmentAgent : _DonutAttachmentAgent
    {
        private readonly IBarRadialCartesianPointView attachedPointView;

        protected IBarRadialCartesianPointView _pointView() { return this.attachedPointView; }

        /// <summary>
        /// The argument is ignored, so the result always describes the point view given to the
        /// constructor.
        /// </summary>
        public override DonutAttachInfo donutAttachmentInfo(IQueryInterface obj) { return this.CreateAttachInfo(this._pointView()); }

        public _CartesianRadialBarPointViewAttachmentAgent(IBarRadialCartesianPointView pointView) { this.attachedPointView = pointView; }

        /// <summary>
        /// Overrides the base's empty handler so the point view keeps a record of each overlay
        /// attached to it.
        /// </summary>
        public override void _onAttached(IOverlayItemView overlayItemView) { this._pointView()._overlayItemViews().push(new IOverlayItemView[] { overlayItemView }); }

        private DonutAttachInfo CreateAttachInfo(IBarRadialCartesianPointView pointView)
        {
            if (pointView != null)
            {
                ICartesianGroupView groupView = pointView._getCartesianSeriesView()._getCartesianGroupView();
                DonutAttachInfo info = new DonutAttachInfo();
                // The stored values come from the point view's own shape calculation, so they can
                // differ from the raw radius and angles passed in.
                IDonutShape shape = pointView._calculateDonutShapeInfo(pointView._getCenter().x, pointView._getCenter().y, pointView._getRadius(), pointView._getInnerRadius(), pointView._getStartAngle(), pointView._getSweep());
                info.startAngle = shape.startAngle;
                info.radius = shape.radius;
                info.sweep = shape.sweepAngle;
                info.center = shape.center.clone();
                info.innerRadius = shape.innerRadius;
                // The flags come from the point's group view, so the info also carries how the
                // plot orients its axes.
                info.swapAxes = groupView._getCartesianPlotView()._swapAxes();
                info.xReversed = AnnotationLib._xReversed(groupView);
                info.yReversed = AnnotationLib._yReversed(groupView);
                return info;
            }

            // A null point view yields null info rather than an exception.
            return null;
        }
    }

    public abstract class _DonutAttachmentAgent : AttachmentAgent
    {
        public abstract DonutAttachInfo donutAttachmentInfo(IQueryInterface obj);

        public override string _type() { return "donut"; }

        /// <summary>
        /// Accepts any object, so this filter never excludes one.
        /// </summary>
        public override bool _filter(IQueryInterface obj) { return true; }

        public override void _onAttached(IOverlayItemView overlayItemView) { }
    }

    /// <summary>
    /// Plain holder for donut geometry and axis orientation, whose properties only read and write
    /// their backing fields without checks.
    /// </summary>
    public class DonutAttachInfo
    {
        private IPoint centerValue;
        private double radiusValue;
        private double innerRadiusValue;
        private double startAngleValue;
        private double sweepValue;
        private bool swapAxesValue;
        private bool xReversedValue;
        private bool yReversedValue;

        public IPoint center
        {
            get { return this.centerValue; }
            set { this.centerValue = value; }
        }

        public double radius
        {
            get { return this.radiusValue; }
            set { this.radiusValue = value; }
        }

        public double innerRadius
        {
            get { return this.innerRadiusValue; }
            set { this.innerRadiusValue = value; }
        }

        public double startAngle
        {
            get { return this.startAngleValue; }
            set { this.startAngleValue = value; }
        }

        public double sweep
        {
            get { return this.sweepValue; }
            set { this.sweepValue = value; }
        }

        public bool swapAxes
        {
            get { return this.swapAxesValue; }
            set { this.swapAxesValue = value; }
        }

        public bool xReversed
        {
            get { return this.xReversedValue; }
            set { this.xReversedValue = value; }
        }

        public bool yReversed
        {
            get { return this.yReversedValue; }
            set { this.yReversedValue = value; }
        }
    }
}
