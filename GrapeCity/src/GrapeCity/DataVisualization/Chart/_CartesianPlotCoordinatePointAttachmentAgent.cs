/*
 * Works out where an annotation tied to data coordinates attaches in a cartesian plot group, and
 * which directions it is laid out along. pointAttachmentInfo needs both coordinate values and an
 * annotation position from the queried object, and returns null if either is missing. A point
 * flagged as centered is anchored at the group centre. Any other point goes to
 * _getCoordinateAttachInfo, which scales the coordinates through the axis views. In radial and
 * polygonal axis modes the directions come from an angle. Other modes start from the group's x/y
 * directions and then apply the placement.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPlotCoordinatePointAttachmentAgent : _PointAttachmentAgent
    {
        /// <summary>
        /// Set once by the constructor; every axis, centre and plot-definition lookup in this class
        /// goes through it.
        /// </summary>
        readonly ICartesianGroupView groupView;
        protected ICartesianGroupView _groupView()
        {
            return this.groupView;
        }
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            var pt = _queryInterface(obj, "ICoordinateValues") as ICoordinateValue;
            var annPosition = _queryInterface(obj, "IAnnotationPosition") as IAnnotationPosition;
            if (pt == null || annPosition == null)
                return null;
            // Only centered points skip the axis scaling below and use the group centre as their
            // anchor.
            if (!pt._center())
                return this._getCoordinateAttachInfo(pt.x, pt.y, annPosition.placement, annPosition.position);
            var xyDir = AnnotationLib._getXYDirection(this._groupView(), null);
            var axisMode = this._groupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            var xDir = xyDir.xDir;
            var yDir = xyDir.yDir;
            // At the centre no direction points outward, so yDir follows the bisector of the angle
            // axis sweep and xDir sits a quarter turn past it, while the offset directions reset
            // to horizon and (0,1); for example, start 0 and sweep π give angle π/2, so yDir is
            // (cos π/2, sin π/2) and xDir is (cos π, sin π) = (-1, 0).
            if (axisMode == AxisMode.Radial || axisMode == AxisMode.Polygonal)
            {
                var radialAxis = this._groupView()._verticalAxisView() as IRadialAxisView;
                double angle = radialAxis._startAngle() + radialAxis._sweep / 2d;
                yDir = new Vector(Math.cos(angle), Math.sin(angle));
                xDir = new Vector(Math.cos(angle + Math.PI / 2d), Math.sin(angle + Math.PI / 2d));
                xyDir.xDir = Vector.horizon();
                xyDir.yDir = new Vector(0d, 1d);
            }
            return new PointAttachInfo(new Point(
                    this._groupView()._cx(),
                    this._groupView()._cy()),
                xDir,
                yDir,
                xyDir.xDir,
                xyDir.yDir
            );
        }
        public _CartesianPlotCoordinatePointAttachmentAgent(ICartesianGroupView groupView) : base()
        {
            this.groupView = groupView;
        }
        /// <summary>
        /// Starts from horizon/vertical defaults with a null point, and the point stays null
        /// whenever axis scaling yields null, so callers can get directions without a position.
        /// </summary>
        PointAttachInfo _getCoordinateAttachInfo(double x, double y, Placement placement, AnnotationPosition position)
        {
            var pAInfo = new PointAttachInfo(
                null,
                Vector.horizon(),
                Vector.vertical(),
                Vector.horizon(),
                Vector.vertical()
            );
            var axisMode = this._groupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            if (axisMode == AxisMode.Radial || axisMode == AxisMode.Polygonal)
            {
                double? angle;
                double? radius = null;
                var angleAxis = this._groupView()._verticalAxisView();
                var radiusAxis = this._groupView()._horizontalAxisView();
                // The vertical axis view scales the angle and the horizontal view the radius;
                // swapAxes decides whether x or y feeds the angle.
                if (this._groupView()._getCartesianPlotView()._swapAxes())
                {
                    angle = this._getAxisValue(angleAxis, x);
                    radius = this._getAxisValue(radiusAxis, y);
                }
                else
                {
                    angle = this._getAxisValue(angleAxis, y);
                    radius = this._getAxisValue(radiusAxis, x);
                }
                // Offset directions are taken from the angle even when it is null, before the null
                // check below.
                var offsetDir = AnnotationLib._getXYDirection(this._groupView(), angle);
                pAInfo.xOffsetDir = offsetDir.xDir;
                pAInfo.yOffsetDir = offsetDir.yDir;
                // Converts polar to screen coordinates around the group centre; for centre (100,
                // 100), radius 50 and angle 0, the point is (150, 100).
                if (angle != null && radius != null)
                {
                    pAInfo.yDir = new Vector(Math.cos(angle), Math.sin(angle));
                    pAInfo.xDir = new Vector(Math.cos(angle + Math.PI / 2), Math.sin(angle + Math.PI / 2));
                    pAInfo.point = new Point(
                        this._groupView()._cx() + radius.Value * Math.cos(angle),
                        this._groupView()._cy() + radius.Value * Math.sin(angle));
                }
            }
            else
            {
                // After the swap the original y is scaled on the horizontal axis and the original
                // x on the vertical one, and the y < 0 tests below see the original x.
                if (this._groupView()._getCartesianPlotView()._swapAxes())
                {
                    var swap = y;
                    y = x;
                    x = swap;
                }
                var xyDir = AnnotationLib._getXYDirection(this._groupView(), null);
                pAInfo.xOffsetDir = xyDir.xDir;
                pAInfo.xDir = xyDir.xDir;
                pAInfo.yOffsetDir = xyDir.yDir;
                pAInfo.yDir = xyDir.yDir;
                var verticalAxis = this._groupView()._verticalAxisView();
                var horizontalAxis = this._groupView()._horizontalAxisView();
                var pointX = this._getAxisValue(horizontalAxis, x);
                var pointY = this._getAxisValue(verticalAxis, y);
                // Inside position is checked before placement; for it, and for Auto placement, a
                // negative value only reverses yDir, while the explicit placements replace both
                // directions.
                if (position == AnnotationPosition.Inside)
                {
                    if (y < 0)
                    {
                        pAInfo.yDir = xyDir.yDir.reverse();
                    }
                }
                else if (placement == Placement.Auto)
                {
                    if (y < 0)
                    {
                        pAInfo.yDir = xyDir.yDir.reverse();
                    }
                }
                else if (placement == Placement.Left)
                {
                    pAInfo.yDir = new Vector(-1, 0);
                    pAInfo.xDir = Vector.vertical();
                }
                else if (placement == Placement.Top)
                {
                    pAInfo.yDir = Vector.vertical();
                    pAInfo.xDir = Vector.horizon();
                }
                else if (placement == Placement.Right)
                {
                    pAInfo.yDir = Vector.horizon();
                    pAInfo.xDir = new Vector(0, 1);
                }
                else if (placement == Placement.Bottom)
                {
                    pAInfo.yDir = new Vector(0, 1);
                    pAInfo.xDir = new Vector(-1, 0);
                }
                // Keeps xDir on a consistent side of yDir as measured by their cross product,
                // whichever branch set them.
                if (pAInfo.yDir.cross(pAInfo.xDir) < 0)
                {
                    pAInfo.xDir = pAInfo.xDir.reverse();
                }
                if (pointX != null && pointY != null)
                {
                    pAInfo.point = new Point(pointX.Value, pointY.Value);
                }
            }
            return pAInfo;
        }
        /// <summary>
        /// Returns the axis scale's result, null included; a vertically oriented radial axis first
        /// shifts the value by its radius offset.
        /// </summary>
        double? _getAxisValue(IAxisView axis, double value)
        {
            if (axis is IRadialAxisView radialAxisView && radialAxisView._getDefinition()._orientation == Orientation.Vertical)
                return radialAxisView._scaleModel._value(value + radialAxisView._getRadiusOffset());

            return axis._scaleModel._value(value);
        }
    }
}
