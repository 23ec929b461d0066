/*
 * Provides geometry helpers for rotated or unordered rectangles. GetRotatedBounds rotates a w by h
 * rectangle anchored at the origin by angle degrees and returns the axis-aligned box that encloses
 * it. ConvertToLTRB reorders two corner points so that the first is top-left and the second is
 * bottom-right.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Drawing;

	internal static class RectangleHelper
	{
		internal static void GetRotatedBounds(float w, float h, float angle, out float x1, out float y1, out float w1, out float h1)
		{
			var point1 = new PointF(w, 0);
			var point2 = new PointF(0, h);
			var point3 = new PointF(w, h);

			PointF point1_ = default(PointF);
			PointF point2_ = default(PointF);
			PointF point3_ = default(PointF);

			// Converts the angle from degrees to radians for Math.Cos and Math.Sin.
			var angleCos = Math.Cos(angle * Math.PI / 180);
			var angleSin = Math.Sin(angle * Math.PI / 180);
			point1_.X = (float)(point1.X * angleCos - point1.Y * angleSin);
			point1_.Y = (float)(point1.X * angleSin + point1.Y * angleCos);
			point2_.X = (float)(point2.X * angleCos - point2.Y * angleSin);
			point2_.Y = (float)(point2.X * angleSin + point2.Y * angleCos);
			point3_.X = (float)(point3.X * angleCos - point3.Y * angleSin);
			point3_.Y = (float)(point3.X * angleSin + point3.Y * angleCos);

			// The corner at (0,0) does not move under rotation, so 0 joins each min and max. For
			// example, w=10, h=5, angle 90 gives corners of about (0,10), (-5,0) and (-5,10), so
			// x1=-5, w1=5, y1=0, h1=10.
			x1 = Math.Min(0, Math.Min(point1_.X, Math.Min(point2_.X, point3_.X)));
			w1 = Math.Max(0, Math.Max(point1_.X, Math.Max(point2_.X, point3_.X))) - x1;
			y1 = Math.Min(0, Math.Min(point1_.Y, Math.Min(point2_.Y, point3_.Y)));
			h1 = Math.Max(0, Math.Max(point1_.Y, Math.Max(point2_.Y, point3_.Y))) - y1;
		}

		static void Swap<T>(ref T a, ref T b)
		{
			var t = a;
			a = b;
			b = t;
		}

		public static void ConvertToLTRB(ref PointF left_top, ref PointF right_bottom)
		{
			float left = left_top.X;
			float top = left_top.Y;
			float right = right_bottom.X;
			float bottom = right_bottom.Y;

			// Each axis is sorted on its own, so (5,2) and (1,8) become (1,2) and (5,8).
			if (left > right) Swap(ref left, ref right);
			if (top > bottom) Swap(ref top, ref bottom);

			left_top = new PointF(left, top);
			right_bottom = new PointF(right, bottom);
		}
	}
}
