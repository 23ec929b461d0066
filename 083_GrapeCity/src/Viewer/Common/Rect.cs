/*
 * Immutable double-precision rectangle stored as origin plus width and height, with Right and
 * Bottom derived by addition. It supports point and rectangle containment, intersection, union,
 * inflation, non-negative scaling, offsets and rounding, and each of these returns a new value. It
 * converts implicitly from System.Drawing.RectangleF, which is how float drawing geometry such as
 * polygon bounds enters it, and it pairs with Point and Size for location and extent.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace GrapeCity.Viewer.Common
{
    [DebuggerDisplay("X = {_x}, Y = {_y}, Width = {_width}, Height = {_height}")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public struct Rect
    {
        /// <summary>
        /// All-zero rectangle, which Intersect returns for disjoint inputs; IsEmpty is true for it.
        /// </summary>
        public static readonly Rect Empty = new Rect();

        private readonly double _height;
        private readonly double _width;
        private readonly double _x;
        private readonly double _y;

        public Rect(double x, double y, double width, double height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }
        
        /// <summary>
        /// Implicit, so a RectangleF can be passed wherever a Rect is expected; each float widens
        /// to double without loss.
        /// </summary>
        public static implicit operator Rect(System.Drawing.RectangleF rect)
        {
            return new Rect(
                rect.X, rect.Y,
                rect.Width, rect.Height);
        }

        public Rect(Point location, Size size)
            :this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public Point Location => new Point(_x, _y);

        public Size Size => new Size(Width, Height);

        public double X => _x;

        public double Y => _y;

        public double Width => _width;

        public double Height => _height;

        public double Left => X;

        public double Top => Y;

        public double Right => X + Width;

        public double Bottom => Y + Height;

        /// <summary>
        /// Zero or negative extent counts as empty, so a rectangle built by FromLTRB with right
        /// &lt; left is empty.
        /// </summary>
        public bool IsEmpty => Width <= 0 || Height <= 0;

        public static Rect FromLTRB(double left, double top, double right, double bottom)
        {
            // No normalisation: swapped edges give a negative size, e.g. FromLTRB(10,0,4,5) gives
            // X=10 and Width=-6.
            return new Rect(left, top, right - left, bottom - top);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Rect))
                return false;
            var rect = (Rect)obj;
            return
                rect.X == X &&
                rect.Y == Y &&
                rect.Width == Width &&
                rect.Height == Height;
        }

        public bool Contains(double x, double y)
        {
            // Half-open: left and top edges are inside but right and bottom are not, so for
            // (0,0,10,10) the point (10,5) is outside and adjoining rectangles never share a hit.
            return X <= x && x < X + Width &&
                   Y <= y && y < Y + Height;
        }

        public bool Contains(Point pt)
        {
            return Contains(pt.X, pt.Y);
        }

        public bool Contains(Rect rect)
        {
            // Closed on all sides, unlike the point test, so a rectangle contains an equal one.
            return X <= rect.X && rect.Right <= Right &&
                   Y <= rect.Y && rect.Bottom <= Bottom;
        }

        public override int GetHashCode()
        {
            // Rotates the hashes of Y, Width and Height by different bit counts before XOR, so
            // equal values in different fields don't cancel each other out.
            return X.GetHashCode() ^ (Y.GetHashCode() << 13 | (Y.GetHashCode() >>> 19)) ^
                   (Width.GetHashCode() << 26 | (Width.GetHashCode() >>> 6)) ^
                   (Height.GetHashCode() << 7 | (Height.GetHashCode() >>> 25));
        }

        public Rect Inflate(double x, double y)
        {
            // Grows on every side, e.g. (0,0,10,10).Inflate(2,3) gives (-2,-3,14,16); negative
            // amounts shrink and can leave a negative size.
            return new Rect(X - x, Y - y, Width + 2 * x, Height + 2 * y);
        }

        public Rect Inflate(Size size)
        {
            return Inflate(size.Width, size.Height);
        }

        public static Rect Inflate(Rect rect, float x, float y)
        {
            return rect.Inflate(x, y);
        }

        public Rect Intersect(Rect rect)
        {
            return Intersect(rect, this);
        }

        public static Rect Intersect(Rect a, Rect b)
        {
            var x1 = System.Math.Max(a.X, b.X);
            var x2 = System.Math.Min(a.Right, b.Right);
            var y1 = System.Math.Max(a.Y, b.Y);
            var y2 = System.Math.Min(a.Bottom, b.Bottom);

            // Edges that only touch still pass and yield a zero-width or zero-height rect that
            // IsEmpty reports as empty; only disjoint inputs give Empty.
            if (x2 >= x1 && y2 >= y1)
                return new Rect(x1, y1, x2 - x1, y2 - y1);
            return Empty;
        }

        public bool IntersectsWith(Rect rect)
        {
            // Strict comparisons, so rectangles that merely touch don't intersect here, though
            // Intersect returns a degenerate rect for them.
            return rect.X < X + Width && X < rect.X + rect.Width && rect.Y < Y + Height && Y < rect.Y + rect.Height;
        }

        public static Rect Union(Rect a, Rect b)
        {
            // Both inputs count even when empty, so Union with Empty is stretched to include the
            // origin.
            var x1 = System.Math.Min(a.Left, b.Left);
            var x2 = System.Math.Max(a.Right, b.Right);
            var y1 = System.Math.Min(a.Top, b.Top);
            var y2 = System.Math.Max(a.Bottom, b.Bottom);
            return FromLTRB(x1, y1, x2, y2);
        }

        public Rect Scale(double scaleFactor)
        {
            return Scale(scaleFactor, scaleFactor);
        }

        public Rect Scale(double scaleX, double scaleY)
        {
            // Negative factors are rejected because they would make the width or height negative.
            if (scaleX < 0 || scaleY < 0)
                throw new ArgumentException("Expected non-negative value");
            return new Rect(X * scaleX, Y * scaleY, Width * scaleX, Height * scaleY);
        }

        public Rect Offset(Point pos)
        {
            return Offset(pos.X, pos.Y);
        }

        public Rect Offset(double x, double y)
        {
            return new Rect(X + x, Y + y, Width, Height);
        }

        public override string ToString()
        {
            // Formats with the current culture, so the decimal separator follows the user's
            // locale.
            return "{" + $"X={X.ToString(CultureInfo.CurrentCulture)}" + $",Y={Y.ToString(CultureInfo.CurrentCulture)}" +
                   $",Width={Width.ToString(CultureInfo.CurrentCulture)}" +
                   $",Height={Height.ToString(CultureInfo.CurrentCulture)}" + "}";
        }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class RectExtensions
    {
        /// <summary>
        /// Rounds each field independently with Math.Round's default midpoint-to-even rule, so the
        /// result's Right can differ from the original Right rounded.
        /// </summary>
        public static Rect Round(this Rect rect, int digits)
        {
            return new Rect(
                Math.Round(rect.X, digits), 
                Math.Round(rect.Y, digits),
                Math.Round(rect.Width, digits),
                Math.Round(rect.Height, digits));
        }
    }
}
