/*
 * A mutable 2D vector with the geometry helpers a chart uses: length, normalizing, dot and cross
 * products, perpendiculars, signed angles, and projecting point sets onto a direction. Instance
 * methods such as scalar and reverse return new vectors and leave this one unchanged. Static
 * helpers convert between IPoint and Vector, so callers can mix point and vector arithmetic.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Drawing;
using System.Text.Json;
using Point = GrapeCity.DataVisualization.Chart.Point;

namespace GrapeCity.DataVisualization.Chart
{
    public class Vector
    {
        private double _x;
        private double _y;

        public double X
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }
        public double Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }
        public Vector(double x = 0, double y = 0)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// Scales the vector to length `to` by dividing `to` by the current length; e.g. (3,4) has
        /// length 5, so standard() gives (0.6,0.8).
        /// </summary>
        public Vector standard(double to = 1)
        {
            return scalar(to / moudule());
        }

        public double moudule()
        {
            return Math.sqrt(X * X + Y * Y);
        }

        public double mouduleSquare()
        {
            return X * X + Y * Y;
        }

        /// <summary>
        /// Writes a minus b into `result` when one is passed, so a caller can reuse an object, and
        /// allocates a new vector otherwise.
        /// </summary>
        public static Vector subtract(Vector a, Vector b, Vector result = null)
        {
            if (result == null)
            {
                result = new Vector(0, 0);
            }
            result.X = a.X - b.X;
            result.Y = a.Y - b.Y;
            return result;
        }

        public Vector scalar(double n)
        {
            return new Vector(X * n, Y * n);
        }

        public Vector reverse()
        {
            return new Vector(-X, -Y);
        }

        public IPoint point()
        {
            return new Point(X, Y);
        }

        public double dot(Vector v)
        {
            return X * v.X + Y * v.Y;
        }

        public double cross(Vector v)
        {
            return X * v.Y - Y * v.X;
        }

        /// <summary>
        /// Normalizes direction, then scales it by distance; e.g. start (1,1), direction (3,4),
        /// distance 10 gives (7,9).
        /// </summary>
        public static IPoint endPoint(IPoint start, Vector direction, double distance)
        {
            Vector vector = direction.scalar(distance / direction.moudule());
            return new Point(vector.X + start.x, vector.Y + start.y);
        }

        /// <summary>
        /// Note the order: this returns b minus a, the vector from a to b, which is the reverse of
        /// subtract's a minus b.
        /// </summary>
        public static Vector pointSub(IPoint a, IPoint b)
        {
            return new Vector(b.x - a.x, b.y - a.y);
        }

        public static Vector pointSubByVector(Vector a, Vector b)
        {
            return new Vector(b.X - a.X, b.Y - a.Y);
        }

        /**
        * 
        * @param {boolean} [isLeftHand=false] 是否左手系, 在绘制平面坐标系中，正角方向为沿着x轴指针方向，即为左手系。
        */
        public static Vector getPerp(Vector dir, bool isLeftHand = false)
        {
            // The zero vector is returned when both components are zero or NaN.
            Vector temp = new Vector(0, 0);
            if ((dir.X == 0 || Functions.isNaN(dir.X)) && (dir.Y == 0 || Functions.isNaN(dir.Y)))
            {
                return temp;
            }
            // (-Y/X, 1) has a zero dot product with dir; e.g. dir (2,4) gives (-2,1). The result
            // is not normalized.
            if (dir.X != 0)
            {
                temp.Y = 1;
                temp.X = -dir.Y / dir.X;
            }
            else
            {
                temp.Y = 0;
                temp.X = 1;
            }
            // A positive cross product means temp lies on one side of dir; e.g. (2,4)×(-2,1) = 10,
            // so with isLeftHand true the result flips to (2,-1).
            double leftAngle = dir.cross(temp);
            if ((leftAngle > 0 && isLeftHand) || (leftAngle < 0 && !isLeftHand))
            {
                temp = temp.reverse();
            }
            return temp;
        }

        public static Vector horizon()
        {
            return new Vector(1, 0);
        }

        public static Vector vertical()
        {
            return new Vector(0, -1);
        }

        /// <summary>
        /// Returns the angle from a to b; zero-length inputs divide by zero.
        /// </summary>
        public static double angle(Vector a, Vector b)
        {
            var cos = a.dot(b) / a.moudule() / b.moudule();
            // Cosines within 1e-6 of ±1 snap to 0 or PI, so rounding just past ±1 never reaches
            // acos.
            if (Math.abs(cos - 1) < 0.000001)
            {
                return 0.0;
            }
            if (Math.abs(cos + 1) < 0.000001)
            {
                return Math.PI;
            }
            var angle = Math.acos(cos);
            // When the cross product is positive, the angle becomes _Utility._PI2 minus the acos
            // result, so the side of b is kept in the value.
            if (a.cross(b) > 0)
            {
                angle = _Utility._PI2 - angle;
            }
            return angle;
        }

        /// <summary>
        /// Projects each point onto dir by dot product and returns a copy of the point with the
        /// largest projection; on ties the first wins, and an empty list gives (0,0).
        /// </summary>
        public static Vector farthestPoint(List<IPoint> points, Vector dir)
        {
            double max = double.MinValue;
            Vector temp = new Vector(0, 0);
            foreach (IPoint point in points)
            {
                double distance = dir.dot(new Vector(point.x, point.y));
                if (distance > max)
                {
                    max = distance;
                    temp.X = point.x;
                    temp.Y = point.y;
                }
            }
            return temp;
        }

        /// <summary>
        /// Mirror of farthestPoint: keeps the smallest projection, with the same tie and empty-list
        /// behaviour.
        /// </summary>
        public static Vector nearestPoint(List<IPoint> points, Vector dir)
        {
            double min = double.MaxValue;
            Vector temp = new Vector(0, 0);
            foreach (IPoint point in points)
            {
                double distance = dir.dot(new Vector(point.x, point.y));
                if (distance < min)
                {
                    min = distance;
                    temp.X = point.x;
                    temp.Y = point.y;
                }
            }
            return temp;
        }
    }
}
