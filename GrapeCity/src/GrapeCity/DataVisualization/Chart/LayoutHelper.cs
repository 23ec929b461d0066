/*
 * Geometry helpers for chart layout: rotating points, testing angles against ranges, and detecting
 * collisions between polylines, thick lines and rotated rectangles. A segment wider than 1 becomes
 * a rotated rectangle centred on its midpoint, with its length and angle, and is tested with
 * _ShapeUtil._whetherIntersect. A thin polyline is tested against a rotated rectangle by rotating
 * its vertices back by the rectangle's angle around its centre, so the rectangle becomes
 * axis-aligned and each segment can be checked against its edges. Line-against-line checks walk
 * every segment pair and choose the thin or thick test per pair.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.Chart._Utility;
namespace GrapeCity.DataVisualization.Chart
{
    public class LayoutHelper
    {
        /// <summary>
        /// 围绕一个点旋转一个点
        /// </summary>
        /// <param name="x">待旋转点的X坐标</param>
        /// <param name="y">待旋转点的Y坐标</param>
        /// <param name="cx">围绕旋转点的X坐标</param>
        /// <param name="cy">围绕旋转点的Y坐标</param>
        /// <param name="radians">旋转弧度</param>
        static public IPoint rotatePoint(double x, double y, double cx, double cy, double radians)
        {
            // Moves the point so the centre is the origin, rotates it, then moves it back.
            // Example: (2,1) rotated about (1,1) by π/2 gives the offset (1,0), which becomes
            // (0,1), so the result is (1,2).
            var temp = pointRotate(x - cx, y - cy, radians);
            return new Point(temp.x + cx, temp.y + cy);
        }
        static IPoint pointRotate(double x, double y, double radians)
        {
            var sin = Math.sin(radians);
            var cos = Math.cos(radians);
            // Standard 2D rotation matrix about the origin. A positive angle turns the +x axis
            // toward +y.
            return new Point(x * cos - y * sin, x * sin + y * cos);
        }
        /// <summary>
        /// 判断一个值是否在两个边界值之间
        /// </summary>
        /// <param name="value">需要判断的值</param>
        /// <param name="bound1">边界值1</param>
        /// <param name="bound2">边界值2</param>
        /// <returns>
        /// <c>true</c> 如果在两个边界值之间;否则<c> false</c>.
        /// </returns>
        static public bool isBetween(double value, double bound1, double bound2)
        {
            // The order of the bounds does not matter and both ends are inclusive, so isBetween(5,
            // 10, 0) is true. When the bounds are equal, only that exact value matches.
            if (bound1 <= value && bound2 >= value || bound1 >= value && bound2 <= value)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 计算两点组成的线和坐标轴的角度
        /// </summary>
        /// <param name="targetPoint">线的端点1</param>
        /// <param name="basePoint">线的端点2</param>
        public static double __getAngleByPoints(IPoint targetPoint, IPoint basePoint)
        {
            // atan2 gives the direction of the vector from basePoint to targetPoint. A negative
            // result gets _PI2 added.
            var angle = Math.atan2(targetPoint.y - basePoint.y, targetPoint.x - basePoint.x);
            if (angle < 0)
            {
                angle += _PI2;
            }
            return angle;
        }

        /// <summary>
        /// 判断角度是否在弧度之间
        /// </summary>
        /// <param name="lowBound">如果弧度尾部大于头部，我们需要做转换</param>
        public static bool __isFitAngle(double angle, double lowBound, double upperBound)
        {
            // Also tries the angle shifted by plus and minus _PI2, so an angle written on the
            // other side of the wrap still matches the same range.
            if (isBetween(angle, lowBound, upperBound)) return true;
            if (isBetween(angle + _PI2, lowBound, upperBound)) return true;
            return isBetween(angle - _PI2, lowBound, upperBound);
        }
        /// <summary>
        /// Returns a mixed list of [length, angle, midpoint]. _getTwoPointsShadow reads it back by
        /// index with casts, so the order must stay the same.
        /// </summary>
        private static List<object> _getLineParams(IPoint a, IPoint b)
        {
            var bx = a.x;
            var by = a.y;
            var cx = b.x;
            var cy = b.y;
            return new List<object>() { _lineSpace(a, b), Math.atan2(cy - by, cx - bx), new Point((bx + cx) / 2, (by + cy) / 2) };
        }
        private static _RectangleShape _getTwoPointsShadow(IPoint point1, IPoint point2, double width)
        {
            var temp = _getLineParams(point1, point2);
            var length = (double)temp.get(0);
            var angle = (double)temp.get(1);
            var center = (IPoint)temp.get(2);
            // Builds a rectangle around the segment: its centre is the midpoint, its length is the
            // segment length, its width is the line width, and it is turned by the segment angle.
            // Example: (0,0)-(4,0) with width 3 gives centre (2,0), length 4, width 3 and angle 0.
            return new _RectangleShape(center.x, center.y, length, width, angle);
        }
        /// <summary>
        /// 判断线条是否与矩形碰撞
        /// </summary>
        public static bool _isRectangleShapeIntersectsWithLines(_RectangleShape rotatedRectangle, List<IPoint> points, double lineWidth)
        {
            // A null list, or one with fewer than two points, has no segment, so nothing can
            // collide.
            if (points == null)
            {
                return false;
            }
            if (points.Count <= 1)
            {
                return false;
            }
            // Written as a negated comparison, so a NaN width also takes the thin-line path.
            if (!(lineWidth > 1))
            {
                // 细线条直接将折线转换到矩形坐标系中判断
                return _isRectangleShapeIntersectsWithPolyline(rotatedRectangle, points);
            }
            // Holds the number of segments. Each consecutive pair of points becomes its own
            // rectangle, and the loop stops at the first one that hits.
            var point1 = (double)points.Count - 1;
            var index = 0;
            while (index < point1)
            {
                var _getTwoPointsShadowResult = _getTwoPointsShadow(points.get(index), points.get(index + 1), lineWidth);
                if (_ShapeUtil._whetherIntersect(rotatedRectangle, _getTwoPointsShadowResult))
                    return true;
                index++;
            }

            return false;
        }

        /// <summary>
        /// 判断一个矩形元素和一个折线是否碰撞
        /// 将折线的顶点旋转到矩形的坐标系中，再逐段判断线段是否和矩形相交
        /// </summary>
        /// <param name="shape">矩形元素</param>
        /// <param name="linePoints">折线的所有顶点</param>
        static bool _isRectangleShapeIntersectsWithPolyline(_RectangleShape shape, List<IPoint> linePoints)
        {
            if (linePoints == null)
            {
                return false;
            }
            if (linePoints.Count <= 1)
            {
                return false;
            }
            // The frame stores the shape's centre and angle. RotatePointToFrame reads them, so
            // they must be set before the map call.
            var frame = new RotatedRectangleFrame();
            var center = shape.center;
            var size = shape.size;
            frame.CenterX = center.x;
            frame.CenterY = center.y;

            // The same rectangle without rotation, in the frame where the rotated vertices will
            // sit.
            IRectangle rect = new Rect(frame.CenterX - size.width / 2, frame.CenterY - size.height / 2, size.width, size.height);
            frame.Angle = shape.angle;

            var points = linePoints.map<IPoint, IPoint>(frame.RotatePointToFrame);

            // Tests each segment between consecutive rotated vertices and stops at the first hit.
            for (var index = 0; index < points.Count - 1; index++)
            {
                if (_pointInLinesRange(rect, points.get(index), points.get(index + 1)))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Tests a segment against an axis-aligned rectangle. It checks whether each edge's
        /// coordinate lies within the segment's span, and if so, where the segment's line crosses
        /// that edge.
        /// </summary>
        static bool _pointInLinesRange(IRectangle rect, IPoint pointStart, IPoint pointEnd)
        {
            var left = rect.left;
            var right = rect.right;
            var top = rect.top;
            var bottom = rect.bottom;
            var dx = pointEnd.x - pointStart.x;
            // Whether the y of the top edge and of the bottom edge lie inside the segment's
            // vertical span.
            var rectHorLinesStartInYRange = isBetween(top, pointStart.y, pointEnd.y);
            var rectHorLinesEndInYRange = isBetween(bottom, pointStart.y, pointEnd.y);
            // 垂直线段
            if (dx == 0)
            {
                // When dx is zero the segment is vertical. It counts as a hit only if its x lies
                // between left and right and its y span reaches top or bottom.
                if (!isBetween(pointStart.x, left, right))
                {
                    return false;
                }
                return rectHorLinesStartInYRange || rectHorLinesEndInYRange;
            }

            var dy = pointEnd.y - pointStart.y;
            // Whether the x of the left edge and of the right edge lie inside the segment's
            // horizontal span.
            var rectVerLinesStartInXRange = isBetween(left, pointStart.x, pointEnd.x);
            var rectVerLinesEndInXRange = isBetween(right, pointStart.x, pointEnd.x);
            // 水平线段
            if (dy == 0)
            {
                // When dy is zero the segment is horizontal. It is the mirror of the vertical
                // case, checked against the left and right edges.
                if (!isBetween(pointStart.y, top, bottom))
                {
                    return false;
                }
                return rectVerLinesStartInXRange || rectVerLinesEndInXRange;
            }

            if (rectVerLinesStartInXRange || rectVerLinesEndInXRange)
            {
                // Uses the left edge if it is in the span, otherwise the right. The y value there
                // comes from the line equation, since dx and dy are both non-zero here.
                var xValue = rectVerLinesStartInXRange ? left : right;
                var yOfLinePoint = pointStart.y + dy * (xValue - pointStart.x) / dx;
                if (isBetween(yOfLinePoint, top, bottom))
                {
                    return true;
                }
                // 如果横向贯穿矩形，还需要判断右边
                if (rectVerLinesStartInXRange && rectVerLinesEndInXRange)
                {
                    // Both vertical edges lie in the span, so the right edge also needs a check
                    // after the left one missed.
                    yOfLinePoint = pointStart.y + dy * (right - pointStart.x) / dx;
                    if (isBetween(yOfLinePoint, top, bottom))
                    {
                        return true;
                    }
                }
            }

            // Example: segment (0,0)-(10,10) and a rectangle with left 2, right 20, top 4, bottom
            // 6. At x=2 the segment's y is 2, which is outside 4..6. At y=4 the x value is 4,
            // which lies between 2 and 20, so the result is true.
            if (rectHorLinesStartInYRange || rectHorLinesEndInYRange)
            {
                var yValue = rectHorLinesStartInYRange ? top : bottom;
                var xOfLinePoint = (yValue - pointStart.y) * dx / dy + pointStart.x;
                if (isBetween(xOfLinePoint, left, right))
                {
                    return true;
                }
                // 如果纵向贯穿矩形，还需要判断底边
                if (rectHorLinesStartInYRange && rectHorLinesEndInYRange)
                {
                    // The segment spans both horizontal edges, so the bottom edge is also tested
                    // after the top edge missed.
                    xOfLinePoint = (bottom - pointStart.y) * dx / dy + pointStart.x;
                    if (isBetween(xOfLinePoint, left, right))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 判断线条是否和线条碰撞
        /// </summary>
        /// <param name="linePoints">线条点</param>
        /// <param name="lineWidth">线条宽度</param>
        /// <param name="linePoints2">线条2点</param>
        /// <param name="lineWidth2">线条2宽度</param>
        /// <returns>
        /// <c>true</c> 碰撞; 否则<c> false</c>.
        /// </returns>
        public static bool __isLinesIntersect(List<IPoint> linePoints, double lineWidth, List<IPoint> linePoints2, double lineWidth2)
        {
            // A null or empty list returns false. A single point gives zero segments, so the loops
            // below do not run.
            if (linePoints == null)
            {
                return false;
            }

            if (linePoints2 == null)
            {
                return false;
            }

            var count = linePoints.Count;
            var count2 = linePoints2.Count;
            if (count <= 0 || count2 <= 0)
            {
                return false;
            }
            // Turns point counts into segment counts.
            count--;
            count2--;
            var index = 0;

            // Compares every segment of the first line with every segment of the second, and
            // returns at the first pair that collides.
            while (index < count)
            {

                var point1 = linePoints.get(index);
                var point2 = linePoints.get(index + 1);
                var index2 = 0;

                while (index2 < count2)
                {
                    var otherPoint1 = linePoints2.get(index2);
                    var otherPoint2 = linePoints2.get(index2 + 1);

                    if (_isTwoLinesIntersect(point1, point2, lineWidth, otherPoint1, otherPoint2, lineWidth2))
                    {
                        return true;
                    }
                    index2++;
                }
                index++;
            }

            return false;
        }

        /// <summary>
        /// Checks, inclusively, whether the point lies in the segment's bounding box. The callers
        /// only use it for collinear points, where this means the point lies on the segment.
        /// </summary>
        static bool _isXOrYOverlay(IPoint lineStart, IPoint point, IPoint lineEnd)
        {
            if (!isBetween(point.x, lineStart.x, lineEnd.x))
            {
                return false;
            }

            return isBetween(point.y, lineStart.y, lineEnd.y);
        }

        static double _getTriangleDirection(IPoint a, IPoint b, IPoint c)
        {
            // The sign of the cross product tells the turn direction. 1 and 2 label the two turn
            // directions and 0 means collinear; they are labels, not magnitudes.
            var num = (b.y - a.y) * (c.x - b.x) - (b.x - a.x) * (c.y - b.y);
            if (num != 0)
            {
                if (num > 0)
                    return 1.0;
                return 2.0;
            }

            return 0.0;
        }

        public static bool isTwoLineIntersect(IPoint line1Point1, IPoint line1Point2, IPoint line2Point1, IPoint line2Point2)
        {
            var value = _getTriangleDirection(line1Point1, line1Point2, line2Point1);
            var triangleDir2 = _getTriangleDirection(line1Point1, line1Point2, line2Point2);
            var triangleDir3 = _getTriangleDirection(line2Point1, line2Point2, line1Point1);
            var triangleDir4 = _getTriangleDirection(line2Point1, line2Point2, line1Point2);
            // The segments cross when each one's endpoints lie on different sides of the other.
            // Example: (0,0)-(2,2) against (0,2)-(2,0) gives directions 2 and 1, then 1 and 2, so
            // the result is true.
            if (value != triangleDir2 && triangleDir3 != triangleDir4)
            {
                return true;
            }

            // Handles collinear cases: an endpoint lying on the other segment counts as touching,
            // which covers shared endpoints and collinear overlap.
            if (value == 0 && _isXOrYOverlay(line1Point1, line2Point1, line1Point2))
            {
                return true;
            }

            if (triangleDir2 == 0 && _isXOrYOverlay(line1Point1, line2Point2, line1Point2))
            {
                return true;
            }

            if (triangleDir3 == 0 && _isXOrYOverlay(line2Point1, line1Point1, line2Point2))
            {
                return true;
            }

            if (triangleDir4 == 0 && _isXOrYOverlay(line2Point1, line1Point2, line2Point2))
            {
                return true;
            }

            return false;
        }

        static bool _isTwoLinesIntersect(IPoint point1, IPoint point2, double lineWidth, IPoint otherPoint1, IPoint otherPoint2, double otherLineWidth)
        {
            // Two thin segments use the exact segment test. Otherwise a segment wider than 1
            // becomes a rectangle, checked first for this segment and then for the other one. The
            // remaining segment is passed with its own width, so two thick segments end up in a
            // rectangle-against-rectangle test.
            if (lineWidth <= 1 && otherLineWidth <= 1)
            {
                return isTwoLineIntersect(point1, point2, otherPoint1, otherPoint2);
            }
            // 如果和线段宽度不为1，则需要转为矩形再判断
            if (lineWidth > 1)
            {
                return _isRectangleShapeIntersectsWithLines(_getTwoPointsShadow(point1, point2, lineWidth),
                    new List<IPoint>() { otherPoint1, otherPoint2 }, otherLineWidth);
            }
            return _isRectangleShapeIntersectsWithLines(_getTwoPointsShadow(otherPoint1, otherPoint2, otherLineWidth),
                new List<IPoint>() { point1, point2 }, lineWidth);
        }


        /// <summary>
        /// Euclidean distance between the two points.
        /// </summary>
        public static double _lineSpace(IPoint point1, IPoint point2)
        {
            var x = point1.x;
            var y = point1.y;
            var x2 = point2.x;
            var y2 = point2.y;

            return Math.sqrt((x - x2) * (x - x2) + (y - y2) * (y - y2));
        }

        /// <summary>
        /// 获取 _PositionLabelResult 对象描述
        /// </summary>
        /// <param name="resultCode">结果</param>
        /// <param name="canRetry">是否可以继续重试</param>
        public static _PositionLabelResult __getPositionlabelResult(PositionLabelResultCode resultCode, bool canRetry = true)
        {
            // success is true only for PositionLabelResultCode.Success. canRetry is true unless
            // the caller passes false.
            return new _PositionLabelResult() { success = resultCode == PositionLabelResultCode.Success, resultCode = resultCode, canRetry = canRetry };
        }

        /// <summary>
        /// Holds a rectangle's centre and angle. RotatePointToFrame rotates a point by the negative
        /// of the angle around that centre, which undoes the rectangle's rotation.
        /// </summary>
        private sealed class RotatedRectangleFrame
        {
            public double CenterX;
            public double CenterY;
            public double Angle;

            internal IPoint RotatePointToFrame(IPoint point)
            {
                return rotatePoint(point.x, point.y, CenterX, CenterY, -Angle);
            }
        }
    }
}
