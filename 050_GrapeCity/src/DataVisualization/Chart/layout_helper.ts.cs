/*
 * Geometry helpers for placing chart labels: rotating points, testing angles against ranges, and
 * finding whether polylines meet each other or a rotated rectangle. A segment thicker than 1 is
 * turned into a rotated rectangle. It is centred on the segment's midpoint, as long as the
 * segment, as wide as the line and turned to the segment's direction, and
 * _ShapeUtil._whetherIntersect tests it. Thin lines are instead rotated into the rectangle's own
 * frame and clipped against its axis-aligned edges, or compared with orientation tests when both
 * segments are thin. Every method is static and no state is shared.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using TD = System.Threading.Tasks;
    using System.Runtime.CompilerServices;
    using Math = GrapeCity.DataVisualization.TypeScript.Math;

    public class LayoutHelper
    {
        /// <summary>
        /// Shifts the point so the centre is the origin, rotates it, then shifts it back. Example:
        /// (2,1) about (1,1) by π/2 gives offset (1,0), which rotates to (0,1), so the result is
        /// (1,2).
        /// </summary>
        public static IPoint rotatePoint(double x, double y, double cx, double cy, double radians)
        {
            var rotatedPoint = LayoutHelper.__rotate(x - cx, y - cy, radians);
            return new Point(rotatedPoint.x + cx, rotatedPoint.y + cy);
        }
        /// <summary>
        /// Standard 2D rotation matrix about the origin; a positive angle turns from +x toward +y.
        /// </summary>
        private static IPoint __rotate(double x, double y, double radians)
        {
            double sin = Math.sin(radians),
            cos = Math.cos(radians);
            return new Point(x * cos - y * sin, x * sin + y * cos);
        }
        /// <summary>
        /// Inclusive range test that accepts the bounds in either order, so isBetween(3, 5, 1) is
        /// true through the second check. NaN in any argument yields false.
        /// </summary>
        public static bool isBetween(double value, double bound1, double bound2)
        {
            if (bound1 <= value && value <= bound2)
                return true;
            if (bound2 <= value && value <= bound1)
                return true;
            return false;
        }
        /// <summary>
        /// atan2 gives the direction from basePoint to targetPoint in (-π, π]; a negative result is
        /// raised by _Utility._PI2 so that the returned angle is never negative.
        /// </summary>
        public static double __getAngleByPoints(IPoint targetPoint, IPoint basePoint)
        {
            double angle = Math.atan2(targetPoint.y - basePoint.y, targetPoint.x - basePoint.x);
            if (angle < 0)
            {
                angle += _Utility._PI2;
            }
            return angle;
        }

        /// <summary>
        /// Tries the angle as given, then shifted up and down by _Utility._PI2, so a range
        /// expressed in a neighbouring period still matches; the bounds may come in either order.
        /// </summary>
        public static bool __isFitAngle(double angle, double lowBound, double upperBound)
        {
            if (isBetween(angle, lowBound, upperBound))
            {
                return true;
            }
            else if (isBetween(angle + _Utility._PI2, lowBound, upperBound))
            {
                return true;
            }
            else
            {
                return isBetween(angle - _Utility._PI2, lowBound, upperBound);
            }
        }

        /// <summary>
        /// Returns [length, direction angle, midpoint] boxed as objects; __createRotatedRectangle
        /// unboxes them by index, so this order must stay in step with it. Example: (0,0)-(4,0)
        /// gives 4, 0 and (2,0).
        /// </summary>
        private static List<Object> __getRectangleAttribute(IPoint startPoint, IPoint endPoint)
        {
            double x1 = startPoint.x,
            y1 = startPoint.y,
            x2 = endPoint.x,
            y2 = endPoint.y;
            return new List<Object>
            {
                LayoutHelper._lineSpace(startPoint, endPoint),
                Math.atan2(y2 - y1, x2 - x1),
                new Point((x1 + x2) / 2, (y1 + y2) / 2)
            };
        }
        
        /// <summary>
        /// Rectangle covering a thick segment; its length equals the segment length, so it does not
        /// extend past the endpoints.
        /// </summary>
        private static _RectangleShape __createRotatedRectangle(IPoint startPoint, IPoint endPoint, double width)
        {
            var attributes = LayoutHelper.__getRectangleAttribute(startPoint, endPoint);
            double length = (double)attributes[0];
            double angle = (double)attributes[1];
            IPoint center = (IPoint)attributes[2];
            return new _RectangleShape(center.x, center.y, length, width, angle);
        }

        /// <summary>
        /// A null list or one with fewer than two points never intersects. A lineWidth of 1 or less
        /// is treated as a thin polyline; otherwise each segment becomes its own rectangle, and the
        /// method returns true at the first overlap.
        /// </summary>
        public static bool _isRectangleShapeIntersectsWithLines(_RectangleShape rotatedRectangle, List<IPoint> points, double lineWidth)
        {
            if (points == null)
            {
                return false;
            }
            if (points.Count <= 1)
            {
                return false;
            }
            if (lineWidth <= 1)
            {
                return LayoutHelper._isRectangleIntersectLines(rotatedRectangle, points);
            }
            for (int i = 0, count = points.Count - 1; i < count; i++)
            {
                var intersectRotatedRectangle = LayoutHelper.__createRotatedRectangle(points[i], points[i + 1], lineWidth);
                // check if intersect
                if (_ShapeUtil._whetherIntersect(rotatedRectangle, intersectRotatedRectangle))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rotating every point by -angle about the rectangle's centre turns the rectangle into the
        /// axis-aligned bounds built here, so each segment can be tested with plain
        /// left/right/top/bottom comparisons.
        /// </summary>
        private static bool _isRectangleIntersectLines(_RectangleShape rectangle, List<IPoint> points)
        {
            if (points == null)
                return false;
            else if (points.Count <= 1)
                return false;
            else
            {
                var center = rectangle.center;
                var size = rectangle.size;
                double centerX = center.x,
                centerY = center.y;
                IRectangle bounds = new Rect(centerX - size.width / 2, centerY - size.height / 2, size.width, size.height);
                double angle = rectangle.angle;
                var rotatedPoints = ArrayExtension.map<IPoint, IPoint>(points, point =>
                    {
                        return LayoutHelper.rotatePoint(point.x, point.y, centerX, centerY, -angle);
                    });
                for (int j = 0, count = rotatedPoints.Count - 1; j < count; j++)
                {
                    if (LayoutHelper.__isLineIntersectsWithRectangle(bounds, rotatedPoints[j], rotatedPoints[j + 1]))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Segment-versus-axis-aligned-rectangle test: the segment counts as hitting when it
        /// crosses an edge's line at a point lying within the span of the perpendicular edges.
        /// </summary>
        private static bool __isLineIntersectsWithRectangle(IRectangle rectangle, IPoint startPoint, IPoint endPoint)
        {
            double x1 = startPoint.x,
            y1 = startPoint.y,
            x2 = endPoint.x,
            y2 = endPoint.y,
            left = rectangle.left,
            right = rectangle.right,
            top = rectangle.top,
            bottom = rectangle.bottom;
            double deltaX = x2 - x1;
            bool crossesTop = LayoutHelper.isBetween(top, y1, y2),
            crossesBottom = LayoutHelper.isBetween(bottom, y1, y2);
            // Vertical segment: it hits only if its x lies between left and right and its y-span
            // reaches the top or bottom edge.
            if (0 == deltaX)
            {
                if (!LayoutHelper.isBetween(x1, left, right))
                {
                    return false;
                }
                return crossesTop | crossesBottom;
            }
            double deltaY = y2 - y1;
            bool crossesLeft = LayoutHelper.isBetween(left, x1, x2),
            crossesRight = LayoutHelper.isBetween(right, x1, x2);
            // Horizontal segment: the same test with the axes swapped.
            if (0 == deltaY)
            {
                if (!LayoutHelper.isBetween(y1, top, bottom))
                {
                    return false;
                }
                return crossesLeft | crossesRight;
            }
            if (crossesLeft | crossesRight)
            {
                // Solves for y where the segment meets the crossed vertical edge, with the left
                // edge tried first. Example: segment (0,0)-(10,10) with left = 5 gives offsetY =
                // 10·5/10 = 5, so y = 5 is checked against top..bottom.
                double offsetY = deltaY * ((crossesLeft ? left : right) - x1) / deltaX;
                if (LayoutHelper.isBetween(y1 + offsetY, top, bottom))
                {
                    return true;
                }
                // When the segment spans both vertical edges and the left one missed, the right
                // edge gets the same check.
                if (crossesLeft & crossesRight)
                {
                    offsetY = deltaY * (right - x1) / deltaX;
                    if (LayoutHelper.isBetween(y1 + offsetY, top, bottom))
                    {
                        return true;
                    }
                }
            }
            if (!(crossesTop | crossesBottom))
            {
                return false;
            }
            // Same idea for the horizontal edges, solving for x at the crossed edge's y, with top
            // tried before bottom. deltaY is nonzero here because the horizontal case has already
            // returned.
            double edgeY = crossesTop ? top : bottom;
            if (LayoutHelper.isBetween((edgeY - y1) * deltaX / deltaY + x1, left, right))
            {
                return true;
            }
            if (!(crossesTop & crossesBottom))
            {
                return false;
            }
            return LayoutHelper.isBetween((bottom - y1) * deltaX / deltaY + x1, left, right);
        }
        /// <summary>
        /// Checks every segment of the first polyline against every segment of the second and stops
        /// at the first hit. Null lists, empty lists, or single-point lists (whose segment count
        /// becomes 0) give false.
        /// </summary>
        public static bool __isLinesIntersect(List<IPoint> linePoints, double lineWidth, List<IPoint> linePoints2, double lineWidth2)
        {
            if (linePoints == null)
            {
                return false;
            }
            if (linePoints2 == null)
            {
                return false;
            }
            int count = linePoints.Count,
            count2 = linePoints2.Count;
            if (count <= 0 || count2 <= 0)
            {
                return false;
            }
            count--;
            count2--;
            for (int i = 0; i < count; i++)
            {
                IPoint start = linePoints[i],
                end = linePoints[i + 1];
                for (int j = 0; j < count2; j++)
                {
                    IPoint start2 = linePoints2[j],
                    end2 = linePoints2[j + 1];
                    if (LayoutHelper.__isLineIntersectsWithET(start, end, lineWidth, start2, end2, lineWidth2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only a bounding-box check; callers use it after __cross has shown the three points are
        /// collinear, and for collinear points that check is enough.
        /// </summary>
        private static bool __pointOnLine(IPoint lineStart, IPoint point, IPoint lineEnd)
        {
            if (LayoutHelper.isBetween(point.x, lineStart.x, lineEnd.x) && LayoutHelper.isBetween(point.y, lineStart.y, lineEnd.y))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Orientation of the turn first→second→third, reduced to 0 (collinear), 1 or 2 so that
        /// results can be compared for equality. Example: (0,0), (1,0), (2,1) gives 0·1 - 1·1 = -1,
        /// which maps to 2.
        /// </summary>
        private static double __cross(IPoint first, IPoint second, IPoint third)
        {
            double value = (second.y - first.y) * (third.x - second.x) - (second.x - first.x) * (third.y - second.y);
            if (value == 0)
            {
                return 0;
            }
            return value > 0 ? 1 : 2;
        }

        /// <summary>
        /// Two segments cross when each one's endpoints fall on different sides of the other.
        /// Otherwise they still meet when an endpoint is collinear with the other segment and
        /// inside its box, so touching endpoints and overlapping collinear segments count.
        /// </summary>
        public static bool isTwoLineIntersect(IPoint line1Point1, IPoint line1Point2, IPoint line2Point1, IPoint line2Point2)
        {
            double cross1 = LayoutHelper.__cross(line1Point1, line1Point2, line2Point1),
            cross2 = LayoutHelper.__cross(line1Point1, line1Point2, line2Point2),
            cross3 = LayoutHelper.__cross(line2Point1, line2Point2, line1Point1),
            cross4 = LayoutHelper.__cross(line2Point1, line2Point2, line1Point2);
            if (cross1 != cross2 && cross3 != cross4)
            {
                return true;
            }
            if (0 == cross1 && LayoutHelper.__pointOnLine(line1Point1, line2Point1, line1Point2))
            {
                return true;
            }
            if (0 == cross2 && LayoutHelper.__pointOnLine(line1Point1, line2Point2, line1Point2))
            {
                return true;
            }
            if (0 == cross3 && LayoutHelper.__pointOnLine(line2Point1, line1Point1, line2Point2))
            {
                return true;
            }
            if (0 == cross4 && LayoutHelper.__pointOnLine(line2Point1, line1Point2, line2Point2))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// When both segments are thin, the pure segment test is used. Otherwise the first thick
        /// segment becomes a rectangle, and the other segment keeps its own width, so it too is
        /// expanded when it is thick.
        /// </summary>
        private static bool __isLineIntersectsWithET(IPoint start, IPoint end, double width, IPoint start2, IPoint end2, double width2)
        {
            if (width <= 1 && width2 <= 1)
            {
                return LayoutHelper.isTwoLineIntersect(start, end, start2, end2);
            }
            if (width > 1)
            {
                return LayoutHelper._isRectangleShapeIntersectsWithLines(LayoutHelper.__createRotatedRectangle(start, end, width), new List<IPoint> { start2, end2 }, width2);
            }
            return LayoutHelper._isRectangleShapeIntersectsWithLines(LayoutHelper.__createRotatedRectangle(start2, end2, width2), new List<IPoint> { start, end }, width);
        }
        /// <summary>
        /// Euclidean distance; (0,0) to (3,4) gives 5.
        /// </summary>
        public static double _lineSpace(IPoint point1, IPoint point2)
        {
            double x1 = point1.x, y1 = point1.y,
            x2 = point2.x, y2 = point2.y;
            return Math.sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
        }

        /// <summary>
        /// success is true only for PositionLabelResultCode.Success, and canRetry is stored as
        /// passed whatever the code.
        /// </summary>
        public static _PositionLabelResult __getPositionlabelResult(PositionLabelResultCode resultCode, bool canRetry = true)
        {
            return new _PositionLabelResult
            {
                success = resultCode == PositionLabelResultCode.Success,
                resultCode = resultCode,
                canRetry = canRetry
            };
        }
    }
}
