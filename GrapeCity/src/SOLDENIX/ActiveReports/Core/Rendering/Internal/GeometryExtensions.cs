/*
 * Integer geometry helpers used by rendering code. They convert a Rect<int> to
 * System.Drawing.Rectangle, resize a rect while keeping its location, shift points, and reuse a
 * point's coordinates as a size. Intersects finds where two line segments cross.
 */
using System;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class GeometryExtensions
    {
        public static System.Drawing.Rectangle ToRect(this Rect<int> a)
        {
            return new System.Drawing.Rectangle(a.Left, a.Top, a.Width, a.Height);
        }

        /// <summary>
        /// Only the size changes; the location is copied from the original rect.
        /// </summary>
        public static Rect<int> Resize(this Rect<int> a, int newWidth, int newHeight)
            => new Rect<int>(a.Location, new Size<int>(newWidth, newHeight));

        public static Point<int> Offset(this Point<int> a, Size<int> sz) => Offset(a, sz.Width, sz.Height);

        public static Point<int> Offset(this Point<int> a, int x, int y)
            => new Point<int>(a.X + x, a.Y + y);

        public static Size<T> ToSize<T>(this Point<T> a) where T : struct
            => new Size<T>(a.X, a.Y);

        /// <summary>
        /// Each segment is written as a line A·x + B·y = C, and the two lines are solved by
        /// Cramer's rule with d1 as the determinant. For example, (0,0)-(4,4) gives [4,-4,0] and
        /// (0,4)-(4,0) gives [-4,-4,-16]. Then d1 = -32, rx = -64/-32 = 2 and ry = 2, which is the
        /// point (2,2). Parallel or collinear segments give d1 == 0 and return false. Long division
        /// truncates toward zero. The bounding-box test then requires the point to lie on both
        /// segments. On any false result, i stays at the origin.
        /// </summary>
        public static bool Intersects(this Line<int> a, Line<int> other, out Point<int> i)
        {
            i = Point<int>.Origin;
            var lc1 = new long[]
                { a.P2.Y - a.P1.Y, a.P1.X - a.P2.X, (long)(a.P2.Y - a.P1.Y) * a.P1.X + (long)(a.P1.X - a.P2.X) * a.P1.Y };
            var lc2 = new long[]
            {
                other.P2.Y - other.P1.Y, other.P1.X - other.P2.X, (long)(other.P2.Y - other.P1.Y) * other.P1.X + (long)(other.P1.X - other.P2.X) * other.P1.Y
            };
            var d1 = lc1[0] * lc2[1] - lc2[0] * lc1[1];
            if (d1 == 0)
                return false;
            var rx = (lc2[1] * lc1[2] - lc1[1] * lc2[2]) / d1;
            var ry = (lc1[0] * lc2[2] - lc2[0] * lc1[2]) / d1;
            if (rx >= Math.Min(a.P1.X, a.P2.X)
                && ry >= Math.Min(a.P1.Y, a.P2.Y)
                && rx <= Math.Max(a.P1.X, a.P2.X)
                && ry <= Math.Max(a.P1.Y, a.P2.Y)
                && rx >= Math.Min(other.P1.X, other.P2.X)
                && ry >= Math.Min(other.P1.Y, other.P2.Y)
                && rx <= Math.Max(other.P1.X, other.P2.X)
                && ry <= Math.Max(other.P1.Y, other.P2.Y))
            {
                i = new Point<int>((int)rx, (int)ry);
                return true;
            }

            return false;
        }
    }
}
