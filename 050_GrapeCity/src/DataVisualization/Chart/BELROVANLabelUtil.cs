/*
 * Chooses where a data label's connector attaches to its label box. The static helpers turn a
 * label's axis placement into a position value of -1, 0 or 1, flipping the sign when the point's
 * plot axis runs the other way. The two layouters read x and y position values, a swapped flag and
 * a radial angle from a _BELROVANPointAttachmenInfo. From these they pick an edge, corner or
 * snapped boundary point of the label box and map it through the given matrix.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class BELROVANLabelUtil
    {
        /// <summary>
        /// Center gives 0. Otherwise the result is -1 when exactly one of "the y axis far direction
        /// is positive" and "placement is Far" holds, else 1. E.g. far direction 1 with Far gives
        /// 1, and with any other non-center placement gives -1.
        /// </summary>
        public static double yAxisPositionValue(IPointView view, DataLabelAxisPlacement placement)
        {
            if (placement == DataLabelAxisPlacement.Center)
                return 0;
            if (xor(BELROVANLabelUtil.yAxisFarDirection(view) > 0, DataLabelAxisPlacement.Far == placement))
                return -1;
            return 1;
        }
        /// <summary>
        /// Same rule as yAxisPositionValue, but with the x axis far direction; a sunburst plot
        /// reports -1, so Far gives -1 there.
        /// </summary>
        public static double xAxisPositionValue(IPointView view, DataLabelAxisPlacement placement)
        {
            if (placement == DataLabelAxisPlacement.Center)
                return 0;
            if (xor(BELROVANLabelUtil.xAxisFarDirection(view) > 0, DataLabelAxisPlacement.Far == placement))
                return -1;
            return 1;
        }
        /// <summary>
        /// Cartesian point views ask their plot for the y axis direction at the point's displayed
        /// value; any other point view reports 1.
        /// </summary>
        public static double yAxisFarDirection(IPointView pointView)
        {
            if (pointView is ICartesianPointView p)
            {
                var plot = p._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView();
                double? axisValue = null;
                var v = p._getDisplayValue();
                // Without a display value, axisValue stays null and is passed to _yAxisDirection
                // as is.
                if (v != null)
                {
                    // A range point is measured at the midpoint of its value and previous value,
                    // with a missing end counted as 0; e.g. value 10 and previous 4 give 7.
                    if (p._isRangePointView())
                    {
                        var x = v.value ?? 0;
                        var y = v.previous ?? 0;
                        axisValue = (x + y) / 2;
                    }
                    else
                    {
                        axisValue = v.value;
                    }
                }
                return plot._yAxisDirection(axisValue);
            }
            return 1;
        }

        /// <summary>
        /// A Cartesian plot reports the x axis direction at the point's x position, or 1 if the
        /// point view is not Cartesian. A plot that is both hierarchical and sunburst gives -1, and
        /// any other plot gives 1.
        /// </summary>
        public static double xAxisFarDirection(IPointView pointView)
        {
            var plot = pointView._getPlotView();
            if (plot is ICartesianPlotView cartesianPlot)
            {
                if (pointView is ICartesianPointView p)
                {
                    return cartesianPlot._xAxisDirection(p._getXPos());
                }
                return 1;
            }
            if (plot is IHierarchicalPlotView && plot is ISunburstPlotView)
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// True exactly when a and b differ, since a == !b.
        /// </summary>
        public static bool xor(bool a, bool b)
        {
            return a == !b;
        }

        /// <summary>
        /// A point counts as inside when the view's hit test returns any non-null result.
        /// </summary>
        public static bool pointContains(IPointView pointview, IPoint pt)
        {
            return pointview._hitTest(pt, 0, null) != null;
        }
    }
    /// <summary>
    /// Puts the junction on the axis-aligned label box: at an edge midpoint when one position value
    /// is set, and at an edge or corner when both are.
    /// </summary>
    public class _BELROVANLabelJunctionLayouter : IJunctionLayouter
    {
        public _BELROVANLabelJunctionLayouter(IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        { this.shape = shape; }

        private readonly IRotatableLabelShapePrototype shape;

        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            bool swapped = false;
            double xposition = 0;
            double yposition = 0;
            // Any other info type leaves all values at 0, so the junction stays at the box center.
            if (info is _BELROVANPointAttachmenInfo p)
            {
                swapped = p.swapped;
                xposition = p.xposition;
                yposition = p.yposition;
            }
            var box = shape._box();
            var pt = box.center;
            // Being outside flips, through xor, which edge is chosen compared with an inside
            // label.
            var outside = shape._position() != BELROVANPosition.Inside;
            if (xposition == 0)
            {
                if (yposition != 0)
                {
                    // Swapped moves the junction horizontally instead; e.g. yposition 1 inside
                    // gives top (right when swapped), and outside gives bottom (left when
                    // swapped).
                    if (swapped)
                        pt.x = BELROVANLabelUtil.xor(yposition > 0, outside) ? box.right : box.left;
                    else
                        pt.y = BELROVANLabelUtil.xor(yposition > 0, outside) ? box.top : box.bottom;
                }
            }
            else if (yposition == 0)
            {
                // Mirror of the case above, keyed on xposition, with the axes exchanged.
                if (swapped)
                    pt.y = BELROVANLabelUtil.xor(xposition > 0, outside) ? box.top : box.bottom;
                else
                    pt.x = BELROVANLabelUtil.xor(xposition > 0, outside) ? box.right : box.left;
            }
            else if (swapped)
            {
                // With both values set, an outside label moves only vertically, keyed on xposition
                // when swapped and on yposition otherwise; an inside label goes to a corner.
                if (outside)
                {
                    pt.y = xposition > 0 ? box.bottom : box.top;
                }
                else
                {
                    pt.x = yposition > 0 ? box.right : box.left;
                    pt.y = xposition > 0 ? box.top : box.bottom;
                }
            }
            else
            {
                if (outside)
                {
                    pt.y = yposition > 0 ? box.bottom : box.top;
                }
                else
                {
                    pt.x = xposition > 0 ? box.right : box.left;
                    pt.y = yposition > 0 ? box.top : box.bottom;
                }
            }
            // The point is found in the box's coordinates and then mapped through matrix.
            return _MatrixUtility._transformPoint(matrix, pt, null);
        }
    }
    /// <summary>
    /// Casts a ray from the box center along a direction turned by the radial angle, finds where it
    /// crosses the box edge, and snaps to the nearest corner or edge midpoint.
    /// </summary>
    public class _BELROVANRadialHorizontalLabelJunctionLayouter : IJunctionLayouter
    {
        public _BELROVANRadialHorizontalLabelJunctionLayouter(IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        { this.shape = shape; }

        private readonly IRotatableLabelShapePrototype shape;

        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            bool swapped = false;
            double radialAngle = 0;
            double xposition = 0;
            double yposition = 0;
            if (info is _BELROVANPointAttachmenInfo pi)
            {
                swapped = pi.swapped;
                radialAngle = pi.radialAngle;
                xposition = pi.xposition;
                yposition = pi.yposition;
            }
            var pt = shape._box();
            if (xposition == 0 && yposition == 0)
            {
                return _MatrixUtility._transformPoint(matrix, pt.center, null);
            }
            // Swapping exchanges roles: side selects the perpendicular offset, along the offset in
            // the radial direction.
            var side = swapped ? xposition : yposition;
            var along = swapped ? yposition : xposition;
            Vector v;
            // With no side offset, the ray follows the radial angle, reversed for a negative
            // along.
            if (side == 0)
            {
                v = new Vector(Math.cos(radialAngle), Math.sin(radialAngle));
                if (along < 0)
                    v = v.reverse();
            }
            else
            {
                // The normal is the radial direction turned a quarter turn. Adding the radial
                // vector when along is set gives a diagonal; e.g. angle 0, side 1, along 1 gives
                // about (1,1).
                var normal = new Vector(Math.cos(radialAngle + Math.PI / 2), Math.sin(radialAngle + Math.PI / 2));
                if (side < 0)
                    normal = normal.reverse();
                if (along != 0)
                {
                    var radial = new Vector(Math.cos(radialAngle), Math.sin(radialAngle));
                    if (along < 0)
                        radial = radial.reverse();
                    v = new Vector(radial.x + normal.x, radial.y + normal.y);
                }
                else
                {
                    v = normal;
                }
            }
            // As in the axis-aligned layouter, outside labels use the opposite direction.
            if (shape._position() != BELROVANPosition.Inside)
                v = v.reverse();
            // The first four entries are the corners in order, which the loop uses as edges; the
            // rest are edge midpoints and a repeated bottom-left corner, kept as extra snap
            // targets.
            var points = _Record(pt);
            var sp = pt.center;
            // len is width squared plus height squared, not the diagonal length; v.scalar(len)
            // sets how far ep lies from the center.
            var len = pt.width * pt.width + pt.height * pt.height;
            v = v.scalar(len);
            var ep = new Point(sp.x + v.x, sp.y + v.y);
            IPoint ne = null;
            // Tests edges from corner i to corner i+1 in turn, keeping the first one that meets
            // the segment from ep to sp.
            for (var i = 0; i < 4; ++i)
            {
                var segi = points.get(i);
                var segi1 = points.get((i + 1) % 4);
                ne = _ShapeUtil.getSegmentsIntersection(segi, segi1, ep, sp);
                if (ne != null)
                {
                    break;
                }
            }
            // Angle 0, along 1, side 0, inside: the ray points to +x, crosses the right edge and
            // snaps to the right midpoint; outside reverses it to the left midpoint.
            return _MatrixUtility._transformPoint(matrix, _ShapeUtil.nearestPoint(ne, points), null);
        }

        private System.Collections.Generic.List<IPoint> _Record(IRectangle a) =>
            new System.Collections.Generic.List<IPoint>{
                (IPoint)new Point(a.left, a.top), (IPoint)new Point(a.right, a.top), (IPoint)new Point(a.right, a.bottom), (IPoint)new Point(a.left, a.bottom),
                (IPoint)new Point(a.left + (a.width / 2), a.top),
                (IPoint)new Point(a.left, a.top + a.height / 2),
                (IPoint)new Point(a.right, a.top + a.height / 2),
                (IPoint)new Point(a.left, a.bottom),
                (IPoint)new Point(a.left + (a.width / 2), a.bottom),
        };
    }
}
