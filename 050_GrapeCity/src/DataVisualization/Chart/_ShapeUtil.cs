/*
 * Static two-dimensional geometry helpers: intersection tests and intersection points for segments
 * and infinite lines, point distances, nearest and farthest point searches, and shape queries. The
 * methods keep no state; apart from PRECISION they share only helpers, such as the nearest and
 * farthest searches ranking by DisPointToPointSquare. The shape methods ask the shape for a
 * behaviour by name through queryInterface and return null or false when the shape, the point or
 * the behaviour is missing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ShapeUtil
    {
        /// <summary>
        /// Tolerance used by segmentsIntersect on the product of two cross products, so it scales
        /// with the squared coordinate size rather than being a distance.
        /// </summary>
        public const double PRECISION = 1e-8;

        #region line

        /// <summary>
        /// Returns true when the closed segments ab and cd share at least one point, including
        /// touching endpoints and overlapping collinear segments.
        /// </summary>
        public static bool segmentsIntersect(IPoint a, IPoint b, IPoint c, IPoint d)
        {
            // v1 and v2 are cross products giving which side of line ab points c and d lie on; v3
            // and v4 do the same for a and b against line cd.
            double v1 = (c.x - a.x) * (b.y - a.y) - (b.x - a.x) * (c.y - a.y);
            double v2 = (d.x - a.x) * (b.y - a.y) - (b.x - a.x) * (d.y - a.y);
            double v3 = (a.x - c.x) * (d.y - c.y) - (d.x - c.x) * (a.y - c.y);
            double v4 = (b.x - c.x) * (d.y - c.y) - (d.x - c.x) * (b.y - c.y);

            // A product above the tolerance means both points lie strictly on one side, so the
            // segments cannot meet.
            if (!(v1 * v2 <= PRECISION))
            {
                return false;
            }

            if (!(v3 * v4 <= PRECISION))
            {
                return false;
            }

            // These bounding-box checks matter when all four points are collinear: every cross
            // product is zero, so only the boxes can separate disjoint segments.
            if (global::System.Math.Max(c.x, d.x) < global::System.Math.Min(a.x, b.x))
            {
                return false;
            }

            if (global::System.Math.Max(a.x, b.x) < global::System.Math.Min(c.x, d.x))
            {
                return false;
            }

            if (global::System.Math.Max(a.y, b.y) < global::System.Math.Min(c.y, d.y))
            {
                return false;
            }

            if (global::System.Math.Max(c.y, d.y) < global::System.Math.Min(a.y, b.y))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes both lines as A·x + B·y = C and returns the crossing point only when each
        /// segment's endpoints lie strictly on opposite sides of the other line. Touching endpoints
        /// therefore give null here, whereas segmentsIntersect returns true for them.
        /// </summary>
        public static IPoint getSegmentsIntersection(IPoint a, IPoint b, IPoint c, IPoint d)
        {
            var A1 = b.y - a.y; var B1 = a.x - b.x;
            var A2 = d.y - c.y; var B2 = c.x - d.x;
            var Div = A1 * B2 - B1 * A2;

            if (Div == 0)//"lines are parallel"
            {
                return null;
            }
            var C2 = A2 * c.x + B2 * c.y;
            var sideA = A2 * a.x + B2 * a.y - C2;
            var sideB = A2 * b.x + B2 * b.y - C2;

            if (sideA * sideB >= 0)//this lines don't cross
            {
                return null;
            }
            var C1 = A1 * a.x + B1 * a.y;
            var sideC = A1 * c.x + B1 * c.y - C1;
            var sideD = A1 * d.x + B1 * d.y - C1;

            if (sideC * sideD >= 0)//this lines don't cross
            {
                return null;
            }

            // Solving along a + t(b − a) gives t = −sideA / Div, so the point is a + n(a − b). For
            // a=(0,0), b=(2,2), c=(0,2), d=(2,0): Div=−8, sideA=4, n=−0.5, giving (1,1).
            var n = sideA / Div;
            return new Point(a.x + n * B1, a.y + (-n * A1));
        }

        /// <summary>
        /// Intersects the infinite lines through ab and cd, with no range check. It returns null
        /// only when the direction vectors are parallel, which includes the collinear case.
        /// </summary>
        public static IPoint getLinesIntersection(IPoint a, IPoint b, IPoint c, IPoint d)
        {
            var A1 = b.y - a.y;
            var B1 = a.x - b.x;
            var A2 = d.x - c.x;
            var B2 = c.y - d.y;

            var denominator = A1 * A2 - B1 * B2;
            if (denominator == 0)
            {
                return null;
            }

            // With the same four points as above, the denominator is 8 and the numerators are 8
            // and −8 before negation, giving (1,1).
            var p1 = ((b.x - a.x) * (d.x - c.x) * (c.y - a.y) + (b.y - a.y) * (d.x - c.x) * a.x - (d.y - c.y) * (b.x - a.x) * c.x) / denominator;
            var p2 = -((b.y - a.y) * (d.y - c.y) * (c.x - a.x) + (b.x - a.x) * (d.y - c.y) * a.y - (d.x - c.x) * (b.y - a.y) * c.y) / denominator;

            return new Point(p1, p2);
        }

        public static double sweep(IPoint A, IPoint B)
        {
            //cos ∠AOB= 向量OA·向量OB /(向量OA的模* 向量OB的模)
            Vector2d OA = Vector2d.pointSub(A, B);
            Vector2d OB = Vector2d.horizon();
            // The dot product is divided only by OA's length, so this is the true angle only if OB
            // has unit length. Equal A and B make the length zero and the division NaN.
            double angle = Math.acos((OA.dot(OB) / OA.moudule()));
            // A positive cross product puts OA on the other side of OB, so the angle is reflected
            // against _PI2 to keep both sides distinct.
            if (OA.cross(OB) > 0)
            {
                angle = _Utility._PI2 - angle;
            }
            return angle;
        }

        public static double DisPointToLine(IPoint p, IPoint a, IPoint b)
        {
            var vec1 = new Vector2d(b.x - a.x, b.y - a.y);
            var vec2 = new Vector2d(p.x - a.x, p.y - a.y);
            // The cross product is the area of the parallelogram on ab and ap; dividing by the
            // base length |ab| leaves the height. Equal a and b divide by zero.
            return Math.abs(vec1.cross(vec2)) / vec1.moudule();
        }

        public static double DisPointToSegement(IPoint p, IPoint a, IPoint b)
        {
            var x1 = a.x;
            var y1 = a.y;
            var x2 = b.x;
            var y2 = b.y;
            // r is the dot product of ab and ap. Its sign and its size against |ab|² show whether
            // p projects before a, past b, or onto the segment.
            var r = (x2 - x1) * (p.x - x1) + (y2 - y1) * (p.y - y1);
            // Equal a and b give r = 0 and land here, so the later division by d never sees zero.
            if (r <= 0)
            {
                return Math.sqrt((p.x - x1) * (p.x - x1) + (p.y - y1) * (p.y - y1));
            }
            var d = (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1);
            if (r >= d)
            {
                return Math.sqrt((p.x - x2) * (p.x - x2) + (p.y - y2) * (p.y - y2));
            }

            // Example: a=(0,0), b=(4,0), p=(1,3) gives r=4, d=16 and factor 0.25, so the foot is
            // (1,0) and the distance is 3.
            var factor = r / d;
            var px = x1 + (x2 - x1) * factor;
            var py = y1 + (y2 - y1) * factor;

            return Math.sqrt((p.x - px) * (p.x - px) + (py - p.y) * (py - p.y));
        }

        public static double DisPointToPoint(IPoint a, IPoint b)
        {
            return Math.sqrt(Math.pow(b.x - a.x, 2) + Math.pow(b.y - a.y, 2));
        }

        /// <summary>
        /// Skips the square root; the squared distance ranks points in the same order, which is all
        /// the nearest and farthest searches need.
        /// </summary>
        public static double DisPointToPointSquare(IPoint a, IPoint b)
        {
            return Math.pow(b.x - a.x, 2) + Math.pow(b.y - a.y, 2);
        }

        public static IPoint endPoint(IPoint start, Vector2d direction, double distance)
        {
            // Rescales direction to length distance; a zero-length direction divides by zero.
            var v1 = direction.scalar(distance / direction.moudule());
            return new Point(v1.x + start.x, v1.y + start.y);
        }

        /// <summary>
        /// Returns null for an empty list. On ties the strict comparison keeps the first point
        /// found; nearestPoint follows the same rules.
        /// </summary>
        public static IPoint farthestPoint(IPoint from, List<IPoint> to)
        {
            double dis = double.MinValue;
            IPoint farPoint = null;
            foreach (var point in to)
            {
                var t = DisPointToPointSquare(from, point);
                if (t > dis)
                {
                    dis = t;
                    farPoint = point;
                }
            }
            return farPoint;
        }

        public static IPoint nearestPoint(IPoint from, List<IPoint> to)
        {
            double dis = double.MaxValue;
            IPoint closePoint = null;
            foreach (var point in to)
            {
                var t = DisPointToPointSquare(from, point);
                if (t < dis)
                {
                    dis = t;
                    closePoint = point;
                }
            }
            return closePoint;
        }
        #endregion

        #region shape

        /// <summary>
        /// A null width counts as 1. Widths under 10 get a fixed padding of 5 and wider strokes get
        /// half their width, so 20 gives 10; both rules meet at width 10.
        /// </summary>
        public static double _getAppropriateHitestPaddingBy(double? strokeWidth)
        {
            if (strokeWidth == null)
            {
                strokeWidth = 1;
            }
            if (strokeWidth < 10)
            {
                return 5;
            }
            return (double)strokeWidth / 2;
        }

        public static List<IPoint> _getShapePoints(IShape shape)
        {
            if (shape != null)
            {
                var shapePointsAccessorInterface = shape.queryInterface("IShapePointsAccesser");
                if (shapePointsAccessorInterface != null)
                {
                    return (shapePointsAccessorInterface as IShapePointsAccesser)._getPoints();
                }
            }
            return null;
        }

        public static bool _shapeContainsPoint(IShape shape, IPoint point)
        {
            if (shape != null && point != null)
            {
                var behavior = shape.queryInterface("IShapeBehavior");
                if (behavior != null)
                {
                    return (behavior as IShapeBehavior)._contains(point);
                }
            }

            return false;
        }

        public static bool _shapeStrokeContainsPoint(IShape shape, IPoint point)
        {
            if (shape != null && point != null)
            {
                var behavior = shape.queryInterface("IShapeBehavior");
                if (behavior != null)
                {
                    return (behavior as IShapeBehavior)._containsInStroke(point);
                }
            }
            return false;
        }

        /// <summary>
        /// Only a's behaviour is queried; b is passed to it unchanged, so the result depends on how
        /// a's behaviour handles b.
        /// </summary>
        public static bool _whetherIntersect(IShape a, IShape b)
        {
            if (a != null)
            {
                if (b != null)
                {
                    var behavior = a.queryInterface("IShapeBehavior");
                    if (behavior != null)
                    {
                        return (behavior as IShapeBehavior)._intersectsWith(b);
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
