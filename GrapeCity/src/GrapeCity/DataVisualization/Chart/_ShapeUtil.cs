/*
 * Provides static 2D geometry helpers for chart shapes, plus wrappers that hand hit testing to
 * shapes. The helpers cover segment and line intersection, direction angles, point-to-line,
 * point-to-segment and point-to-point distances, and nearest or farthest point search. The
 * geometry methods keep no state, take points through IPoint and return new Point values or plain
 * numbers. The shape wrappers look up an interface on the shape by its string name and call into
 * it. They return null or false when the shape, the point or that interface is missing.
 */
using System.Collections.Generic;

using System.Linq;


using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ShapeUtil
    {
        /// <summary>
        /// Tolerance for the cross-product tests in segmentsIntersect, so that a product that is
        /// slightly positive from rounding still counts as touching or collinear.
        /// </summary>
        public const double PRECISION = 0.00000001;

        /// <summary>
        /// Bounding-box tests come first: if the boxes do not overlap, the segments cannot meet.
        /// Then each segment must have the other's endpoints on opposite sides or on its line.
        /// Touching endpoints and collinear overlap count as intersecting. Example: a(0,0) b(2,2)
        /// c(0,2) d(2,0) gives crossC=-4 and crossD=4, then crossA=4 and crossB=-4; both products
        /// are -16, so the result is true.
        /// </summary>
        public static bool segmentsIntersect(IPoint a, IPoint b, IPoint c, IPoint d)
        {
            if (Math.Min(a.x, b.x) > Math.Max(c.x, d.x))
            {
                return false;
            }

            if (Math.Min(a.y, b.y) > Math.Max(c.y, d.y))
            {
                return false;
            }

            if (Math.Min(c.x, d.x) > Math.Max(a.x, b.x))
            {
                return false;
            }

            if (Math.Min(c.y, d.y) > Math.Max(a.y, b.y))
            {
                return false;
            }

            double crossC = (c.x - a.x) * (b.y - a.y) - (b.x - a.x) * (c.y - a.y);

            double crossD = (d.x - a.x) * (b.y - a.y) - (b.x - a.x) * (d.y - a.y);

            double crossA = (a.x - c.x) * (d.y - c.y) - (d.x - c.x) * (a.y - c.y);

            double crossB = (b.x - c.x) * (d.y - c.y) - (d.x - c.x) * (b.y - c.y);

            if (!(crossC * crossD <= PRECISION))
            {
                return false;
            }

            if (!(crossA * crossB <= PRECISION))
            {
                return false;
            }

            return true;
        }

        public static IPoint getSegmentsIntersection(IPoint a, IPoint b, IPoint c, IPoint d)
        {
            // Each segment becomes a line A·x + B·y = C, with A and B taken from the endpoint
            // differences.
            double firstA = b.y - a.y;

            double firstB = a.x - b.x;

            double secondA = d.y - c.y;

            double secondB = c.x - d.x;

            double denominator = firstA * secondB - firstB * secondA;

            // A zero denominator means the lines are parallel or collinear, so there is no single
            // crossing point.
            if (denominator == 0)
            {
                return null;
            }

            double secondC = secondA * c.x + secondB * c.y;

            double sideA = secondA * a.x + secondB * a.y - secondC;

            double sideB = secondA * b.x + secondB * b.y - secondC;

            // This test is strict, unlike segmentsIntersect: an endpoint lying on the other line
            // gives a zero product and returns null.
            if (sideA * sideB >= 0)
            {
                return null;
            }

            double firstC = firstA * a.x + firstB * a.y;

            double sideC = firstA * c.x + firstB * c.y - firstC;

            double sideD = firstA * d.x + firstB * d.y - firstC;

            if (sideC * sideD >= 0)
            {
                return null;
            }

            // Moves from a toward b by the fraction -ratio of ab. Example: a(0,0) b(2,2) c(0,2)
            // d(2,0) gives denominator -8 and sideA 4, so ratio is -0.5 and the offset is (1,1),
            // giving the point (1,1).
            double ratio = sideA / denominator;

            double offsetX = ratio * firstB;

            double offsetY = -ratio * firstA;

            return new Point(a.x + offsetX, a.y + offsetY);
        }

        /// <summary>
        /// Treats both pairs as infinite lines, so the point may lie outside either segment.
        /// Returns null only when the lines are parallel.
        /// </summary>
        public static IPoint getLinesIntersection(IPoint a, IPoint b, IPoint c, IPoint d)
        {
            double denominator = (b.y - a.y) * (d.x - c.x) - (a.x - b.x) * (c.y - d.y);

            if (denominator == 0)
            {
                return null;
            }

            double x = ((b.x - a.x) * (d.x - c.x) * (c.y - a.y) + (b.y - a.y) * (d.x - c.x) * a.x - (d.y - c.y) * (b.x - a.x) * c.x) / denominator;

            double y = -((b.y - a.y) * (d.y - c.y) * (c.x - a.x) + (b.x - a.x) * (d.y - c.y) * a.y - (d.x - c.x) * (b.y - a.y) * c.y) / denominator;

            return new Point(x, y);
        }

        /// <summary>
        /// acos yields an angle between 0 and π. When the cross product with the horizon is
        /// positive, the angle is replaced by _Utility._PI2 minus it, so directions above and below
        /// the horizon get different values.
        /// </summary>
        public static double sweep(IPoint A, IPoint B)
        {
            Vector2d vector = Vector2d.pointSub(A, B);

            Vector2d horizon = Vector2d.horizon();

            double angle = Math.acos(vector.dot(horizon) / vector.moudule());

            if (vector.cross(horizon) > 0)
            {
                angle = _Utility._PI2 - angle;
            }

            return angle;
        }

        /// <summary>
        /// The cross product's magnitude is the area of the parallelogram on ab and ap; dividing by
        /// the base length gives its height. That height is the distance to the infinite line.
        /// </summary>
        public static double DisPointToLine(IPoint p, IPoint a, IPoint b)
        {
            Vector2d line;

            line = new Vector2d(b.x - a.x, b.y - a.y);

            Vector2d toPoint;

            toPoint = new Vector2d(p.x - a.x, p.y - a.y);

            return Math.abs(line.cross(toPoint)) / line.moudule();
        }

        public static double DisPointToSegement(IPoint p, IPoint a, IPoint b)
        {
            var ax = a.x;

            var ay = a.y;

            var bx = b.x;

            var by = b.y;

            // The dot product projects p onto ab. If it is zero or less, a is nearest. If it is at
            // least the squared length, b is nearest. If a equals b, dot is 0, so the distance to
            // a is returned without dividing.
            var dot = (bx - ax) * (p.x - ax) + (by - ay) * (p.y - ay);

            if (dot <= 0)
            {
                return Math.sqrt((p.x - ax) * (p.x - ax) + (p.y - ay) * (p.y - ay));
            }

            var lengthSquare = (bx - ax) * (bx - ax) + (by - ay) * (by - ay);

            if (dot >= lengthSquare)
            {
                return Math.sqrt((p.x - bx) * (p.x - bx) + (p.y - by) * (p.y - by));
            }

            // Example: a(0,0) b(4,0) p(2,3) gives dot 8 and lengthSquare 16, so ratio is 0.5, the
            // projection is (2,0) and the distance is 3.
            double ratio = dot / lengthSquare;

            var projX = ax + (bx - ax) * ratio;

            var projY = ay + (by - ay) * ratio;

            return Math.sqrt((p.x - projX) * (p.x - projX) + (projY - p.y) * (projY - p.y));
        }

        public static double DisPointToPoint(IPoint a, IPoint b)
        {
            return Math.sqrt(Math.pow(b.x - a.x, 2) + Math.pow(b.y - a.y, 2));
        }

        /// <summary>
        /// Skips the square root for callers that only compare distances; squaring keeps the order.
        /// </summary>
        public static double DisPointToPointSquare(IPoint a, IPoint b)
        {
            return Math.pow(b.x - a.x, 2) + Math.pow(b.y - a.y, 2);
        }

        public static IPoint endPoint(IPoint start, Vector2d direction, double distance)
        {
            // Scaling by distance over the vector's length makes only the direction count, not the
            // length of the vector passed in.
            var offset = direction.scalar(distance / direction.moudule());

            return new Point(offset.x + start.x, offset.y + start.y);
        }

        /// <summary>
        /// Compares squared distances. Returns null for an empty list; on ties the earliest point
        /// wins, because the test is strict.
        /// </summary>
        public static IPoint farthestPoint (IPoint from, List<IPoint> to)
        {
            var maxDistance = double.MinValue;

            var farthest = (IPoint)null;

            foreach (var point in to)
            {
                var distance = DisPointToPointSquare(from, point);

                if (!(distance > maxDistance))
                {
                    continue;
                }

                maxDistance = distance;

                farthest = point;
            }

            return farthest;
        }

        /// <summary>
        /// Same as farthestPoint with the comparison reversed: null for an empty list, and the
        /// first point wins ties.
        /// </summary>
        public static IPoint nearestPoint(IPoint from, List<IPoint> to)
        {
            var minDistance = double.MaxValue;

            IPoint nearest = (IPoint)null;

            foreach (var point in to)
            {
                var distance = DisPointToPointSquare(from, point);

                if (!(distance < minDistance))
                {
                    continue;
                }

                minDistance = distance;

                nearest = point;
            }

            return nearest;
        }

        /// <summary>
        /// A missing width is treated as 1. Widths below 10 get a fixed padding of 5; wider strokes
        /// get half their width, e.g. 12 gives 6. At 10 both rules give 5.
        /// </summary>
        public static double _getAppropriateHitestPaddingBy(double? strokeWidth)
        {
            if (!strokeWidth.HasValue)
            {
                strokeWidth = 1;
            }

            if (strokeWidth < 10)
            {
                return 5;
            }

            return strokeWidth.Value / 2;
        }
        public static List<IPoint> _getShapePoints(IShape shape)
        {
            if (shape == null)
            {
                return null;
            }

            // The capability is found by interface name rather than by type, and a missing
            // accessor gives null.
            IQueryInterface accesser = shape.queryInterface("IShapePointsAccesser");

            if (accesser == null)
            {
                return null;
            }

            return (accesser as IShapePointsAccesser)._getPoints();
        }
        public static bool _shapeContainsPoint(IShape shape, IPoint point)
        {
            if (shape == null)
            {
                return false;
            }

            if (point == null)
            {
                return false;
            }

            IQueryInterface behavior = shape.queryInterface("IShapeBehavior");

            if (behavior == null)
            {
                return false;
            }

            // Tests the shape's fill area; _shapeStrokeContainsPoint below tests only its outline.
            return (behavior as IShapeBehavior)._contains(point);
        }
        public static bool _shapeStrokeContainsPoint(IShape shape, IPoint point)
        {
            if (shape == null)
            {
                return false;
            }

            if (point == null)
            {
                return false;
            }

            IQueryInterface behavior = shape.queryInterface("IShapeBehavior");

            if (behavior == null)
            {
                return false;
            }

            return (behavior as IShapeBehavior)._containsInStroke(point);
        }
        public static bool _whetherIntersect(IShape a, IShape b)
        {
            if (a == null)
            {
                return false;
            }

            if (b == null)
            {
                return false;
            }

            IQueryInterface behavior = a.queryInterface("IShapeBehavior");

            if (behavior == null)
            {
                return false;
            }

            // Only a's behavior decides the result, so b needs no IShapeBehavior of its own.
            return (behavior as IShapeBehavior)._intersectsWith(b);
        }
    }
}
