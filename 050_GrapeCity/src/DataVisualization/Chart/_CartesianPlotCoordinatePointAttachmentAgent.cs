/*
 * Works out where, and in which directions, an annotation tied to a coordinate value is attached
 * in a cartesian group, in both rectangular and radial/polygonal axis modes. pointAttachmentInfo
 * reads the coordinate and annotation-position interfaces from the queried object. It then either
 * anchors the annotation at the group centre or passes the raw x/y to
 * _pointAttachInfoWithCoordinate. That helper maps the values through the axes' scale models via
 * _axisValue and fills a PointAttachInfo with an anchor point, a label direction pair and an
 * offset direction pair taken from AnnotationLib.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.Drawing;
using GrapeCity.DataVisualization.Options;
using _CoordinateValue = GrapeCity.DataVisualization.Chart.ICoordinateValue;
using _AnnotationPosition = GrapeCity.DataVisualization.Chart.IAnnotationPosition;
using _RadialAxis = GrapeCity.DataVisualization.Chart.IRadialAxisView;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPlotCoordinatePointAttachmentAgent : _PointAttachmentAgent
    {
        #region private field
        /// <summary>
        /// The group whose axes, centre and plot definition supply every position and direction
        /// computed here; it is set once in the constructor.
        /// </summary>
        private readonly GrapeCity.DataVisualization.Chart.ICartesianGroupView groupView;
        #endregion

        #region constructor
        public _CartesianPlotCoordinatePointAttachmentAgent(ICartesianGroupView groupView) {
            this.groupView = groupView;
        }
        #endregion

        #region  properties
        protected GrapeCity.DataVisualization.Chart.ICartesianGroupView _groupView() { return this.groupView; }
        #endregion

        #region private methods

        /**
         * 计算坐标点的属性
         */
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj) {
            // Both interfaces are required; if either query fails, the caller gets null rather
            // than a partial result.
            _CoordinateValue? p = this._queryInterface(obj, "ICoordinateValues") as _CoordinateValue;
            _AnnotationPosition? q = this._queryInterface(obj, "IAnnotationPosition") as _AnnotationPosition;
            if (p == null || q == null) {
                return null!;
            }
            // Centred coordinates skip axis mapping entirely and are anchored at the group centre
            // (_cx, _cy).
            if (!p._center()) {
                return this._pointAttachInfoWithCoordinate(p.x, p.y, q.placement, q.position);
            }
            _XYDirection f = AnnotationLib._getXYDirection(this._groupView(), null)!;
            GrapeCity.DataVisualization.Options.AxisMode c = (this._groupView()._getCartesianPlotView()!._getCartesianPlotDefinition()._getAxisMode())!;
            Vector d;
            Vector e;
            // In radial/polygonal mode the label points outward along the middle of the radial
            // axis sweep; e.g. start 0 and sweep π give g = π/2, so e = (0,1) and d = (-1,0).
            if (c == GrapeCity.DataVisualization.Options.AxisMode.Polygonal || c == GrapeCity.DataVisualization.Options.AxisMode.Radial) {
                _RadialAxis b = (this._groupView()._verticalAxisView() as _RadialAxis)!;
                double g = b._startAngle() + b._sweep / 2;
                e = new Vector( Math.cos(g), Math.sin(g) );
                d = new Vector( Math.cos(g + Math.PI / 2), Math.sin(g + Math.PI / 2) );
                // The offset directions are replaced with fixed screen axes, overwriting the
                // values that _getXYDirection returned.
                f.xDir = Vector.horizon();
                f.yDir = new Vector(0, 1);
            }
            else {
                // Rectangular mode uses the group's direction pair for both the label and the
                // offset directions.
                d = f.xDir;
                e = f.yDir;
            }
            return new PointAttachInfo(new Point(this._groupView()._cx(), this._groupView()._cy()), d, e, f.xDir, f.yDir);
        }

        /**
         * 坐标点转属性
         * @param a x值
         * @param b y值
         * @param c 标签的放置方式-左、右上下等
         * @param d 标签的属性-外侧、中间、内侧
         */
        private PointAttachInfo _pointAttachInfoWithCoordinate(double a, double b, GrapeCity.DataVisualization.Options.Placement c, GrapeCity.DataVisualization.Options.AnnotationPosition d) {
            PointAttachInfo result;
            // Defaults are no anchor point plus horizontal/vertical directions; the point stays
            // null whenever an axis value cannot be resolved.
            result = new PointAttachInfo(null, Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical());
            GrapeCity.DataVisualization.Options.AxisMode e = this._groupView()._getCartesianPlotView()!._getCartesianPlotDefinition()._getAxisMode();
            if (e == GrapeCity.DataVisualization.Options.AxisMode.Polygonal || e == GrapeCity.DataVisualization.Options.AxisMode.Radial) {
                double? g = null;
                double? h = null;

                IAxisView i = this._groupView()._verticalAxisView()!;
                IAxisView j = this._groupView()._horizontalAxisView()!;

                // With swapped axes, a maps to the angle and b to the radius.
                // Without swapping, b is the angle and a is the radius.
                if (this._groupView()._getCartesianPlotView()!._swapAxes()) {
                    g = this._axisValue(i, a);
                    h = this._axisValue(j, b);
                }
                else {
                    g = this._axisValue(i, b);
                    h = this._axisValue(j, a);
                }

                // Offset directions are computed for the resolved angle g and are set even when
                // the point itself cannot be placed.
                _XYDirection m = AnnotationLib._getXYDirection(this._groupView(), g)!;
                result.xOffsetDir = m.xDir;
                result.yOffsetDir = m.yDir;

                // Polar to screen: yDir points radially outward, xDir is yDir turned a quarter
                // turn, and the point is the centre moved h along angle g; e.g. centre (100,100),
                // g = 0, h = 50 gives point (150,100), yDir (1,0), xDir (0,1).
                if (g != null && h != null) {
                    result.yDir = new Vector(Math.cos(g), Math.sin(g));
                    result.xDir = new Vector(Math.cos(g + Math.PI / 2), Math.sin(g + Math.PI / 2));
                    result.point = new Point(this._groupView()._cx() + (double)h * Math.cos(g), this._groupView()._cy() + (double)h * Math.sin(g));
                }
                return result;
            }

            // After the swap, a belongs to the horizontal axis and b to the vertical axis, so the
            // negative-value checks below test the vertical-axis value.
            if (this._groupView()._getCartesianPlotView()!._swapAxes()) {
                double k = a;
                a = b;
                b = k;
            }

            _XYDirection l = AnnotationLib._getXYDirection(this._groupView(), null)!;
            result.xOffsetDir = l.xDir;
            result.xDir = l.xDir;
            result.yOffsetDir = l.yDir;
            result.yDir = l.yDir;
            IAxisView n = this._groupView()._verticalAxisView()!;
            IAxisView o = this._groupView()._horizontalAxisView()!;
            double? x = this._axisValue(o, a);
            double? y = this._axisValue(n, b);

            // Centre-positioned labels, like Auto placement below, reverse yDir when the vertical
            // value b is negative.
            if (d == GrapeCity.DataVisualization.Options.AnnotationPosition.Center) {
                result.yDir = b < 0 ? l.yDir.reverse() : result.yDir;
            }
            else {
                // Each explicit placement fixes yDir to a screen direction with a matching xDir; a
                // placement not listed keeps the directions from _getXYDirection.
                switch (c)
                {
                    case GrapeCity.DataVisualization.Options.Placement.Auto:
                        result.yDir = b < 0 ? l.yDir.reverse() : result.yDir;
                        break;

                    case GrapeCity.DataVisualization.Options.Placement.Top:
                        result.yDir = Vector.vertical();
                        result.xDir = Vector.horizon();
                        break;

                    case GrapeCity.DataVisualization.Options.Placement.Left:
                        result.yDir = new Vector(-1, 0);
                        result.xDir = Vector.vertical();
                        break;

                    case GrapeCity.DataVisualization.Options.Placement.Right:
                        result.yDir = Vector.horizon();
                        result.xDir = new Vector(0, 1);
                        break;

                    case GrapeCity.DataVisualization.Options.Placement.Bottom:
                        result.yDir = new Vector(0, 1);
                        result.xDir = new Vector(-1, 0);
                        break;
                }
            }

            // Reversing xDir when the cross product is negative keeps the (yDir, xDir) pair at one
            // orientation sign, whichever branch set them.
            if (result.yDir.cross(result.xDir) < 0) {
                result.xDir = result.xDir.reverse();
            }

            // The point is set only when both axis values resolve; otherwise it remains null from
            // the default.
            if (x != null && y != null) {
                result.point = new Point((double)x, (double)y);
            }

            return result;
        }

        // Convert the relative coordinate to lenght value
        private double? _axisValue(IAxisView a, double b) {
            double? result;
            // A clockwise radial axis shifts the input by its radius offset before scaling; every
            // other axis scales the value directly, and the scale model may return null.
            if (a is _RadialAxis c && c._getDefinition()._orientation == GrapeCity.DataVisualization.Options.Orientation.Clockwise) {
                result = c._scaleModel._value(b + c._getRadiusOffset());
            }
            else {
                result = a._scaleModel._value(b);
            }
            return result;
        }

        #endregion
    }
}
