/*
 * Immutable double-precision 2D point with offsetting by raw amounts or by a Size, negation, and
 * exact value equality.
 */
using System;
using System.Diagnostics;

namespace GrapeCity.Viewer.Common
{
    [DebuggerDisplay("X = {_x}, Y = {_y}")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public struct Point
    {
        /// <summary>
        /// Same value as default(Point), that is (0,0).
        /// </summary>
        public static readonly Point Empty = new Point();

        private readonly double _x;
        private readonly double _y;

        public Point(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public double Y => _y;

        public double X => _x;

        public Point Offset(double x, double y)
        {
            return new Point(_x + x, _y + y);
        }

        public Point Offset(Size offset)
        {
            return new Point(_x + offset.Width, _y + offset.Height);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Point))
                return false;
            var pt = (Point)obj;
            // Exact double comparison with no tolerance; a point with a NaN coordinate is unequal
            // even to itself.
            return pt.X == X && pt.Y == Y;
        }

        public override int GetHashCode()
        {
            // Shift binds tighter than XOR, so only Y's hash is shifted 13 bits; swapped
            // coordinates such as (1,2) and (2,1) then usually hash differently.
            return X.GetHashCode() ^ Y.GetHashCode() << 13;
        }

        /// <summary>
        /// Same as Offset(Size): (1,2) + Size(3,4) gives (4,6).
        /// </summary>
        public static Point operator +(Point p1, Size sz)
        {
            return p1.Offset(sz);
        }

        public static Point operator -(Point pt)
        {
            return new Point(-pt.X, -pt.Y);
        }

        public static bool operator ==(Point p1, Point p2)
        {
            return p1.Equals(p2);
        }

        public static bool operator !=(Point p1, Point p2)
        {
            return !p1.Equals(p2);
        }

        public override string ToString()
        {
            return string.Format("X = {0}, Y = {1}", X, Y);
        }
    }
}
