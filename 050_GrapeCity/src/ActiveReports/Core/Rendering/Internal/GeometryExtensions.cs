/*
 * Converts the layout library's integer geometry to System.Drawing, moves points by offsets, and
 * tests whether two integer segments cross. Offset(Size) forwards to Offset(dx, dy). Intersects
 * writes each segment's line as A·x + B·y = C using long arithmetic, solves the pair, and accepts
 * the point only if it lies inside both segments' bounding boxes.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Drawing;
	using GrapeCity.ActiveReports.Layout;

	internal static class GeometryExtensions
	{
		public static Rectangle ToRect(this Rect<int> rect)
		{
			return new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
		}

		public static Rect<int> Resize(this Rect<int> rect, int width, int height)
		{
			return new Rect<int>(rect.Location, new Size<int>(width, height));
		}

		public static Point<int> Offset(this Point<int> p, Size<int> d)
		{
			return p.Offset(d.Width, d.Height);
		}

		public static Point<int> Offset(this Point<int> p, int dx, int dy)
		{
			return new Point<int>(p.X + dx, p.Y + dy);
		}

		public static Size<T> ToSize<T>(this Point<T> p) where T : struct
		{
			return new Size<T>(p.X, p.Y);
		}

		public static bool Intersects(this Line<int> line1, Line<int> line2, out Point<int> intersectionPoint)
		{
			// The out value stays at the origin whenever the method returns false, so callers must
			// check the result before using the point.
			intersectionPoint = Point<int>.Origin;

			long A1 = line1.P2.Y - line1.P1.Y;
			long B1 = line1.P1.X - line1.P2.X;
			long C1 = A1 * line1.P1.X + B1 * line1.P1.Y;

			long A2 = line2.P2.Y - line2.P1.Y;
			long B2 = line2.P1.X - line2.P2.X;
			long C2 = A2 * line2.P1.X + B2 * line2.P1.Y;

			// A zero determinant means the lines are parallel or collinear, so overlapping
			// collinear segments also report no intersection.
			long zn = A1 * B2 - A2 * B1;

			if (zn == 0)
				return false;

			// Integer division truncates the exact point toward zero. For example, (0,0)-(10,10)
			// against (0,10)-(10,0) gives zn = -200, x = -1000 / -200 = 5 and y = 5.
			long x = (B2 * C1 - B1 * C2) / zn;
			long y = (A1 * C2 - A2 * C1) / zn;

			var minX1 = Math.Min(line1.P1.X, line1.P2.X);
			var maxX1 = Math.Max(line1.P1.X, line1.P2.X);
			var minY1 = Math.Min(line1.P1.Y, line1.P2.Y);
			var maxY1 = Math.Max(line1.P1.Y, line1.P2.Y);

			var minX2 = Math.Min(line2.P1.X, line2.P2.X);
			var maxX2 = Math.Max(line2.P1.X, line2.P2.X);
			var minY2 = Math.Min(line2.P1.Y, line2.P2.Y);
			var maxY2 = Math.Max(line2.P1.Y, line2.P2.Y);

			// The bounds are inclusive, so segments that only touch at an endpoint count as
			// intersecting.
			bool intersect = (x >= minX1 && y >= minY1 && x <= maxX1 && y <= maxY1 &&
			                  x >= minX2 && y >= minY2 && x <= maxX2 && y <= maxY2);

			if (intersect)
			{
				intersectionPoint = new Point<int>((int) x, (int) y);
				return true;
			}
			return false;
		}
	}
}
