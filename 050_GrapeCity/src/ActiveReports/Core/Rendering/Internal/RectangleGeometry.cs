/*
 * Computes the bounding box of a rectangle rotated about its top-left corner, and reorders two
 * corner points so the first holds the smaller X and Y and the second the larger.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class RectangleGeometry
	{
		/// <summary>
		/// The angle is in degrees, and the top-left corner stays at the origin. For example, with
		/// width 10, height 4 and angle 90, the corners map to (0,10), (-4,0) and (-4,10), giving
		/// left -4, top 0, width 4 and height 10, with small rounding error from cos and sin.
		/// </summary>
		internal static void GetRotatedBounds(float width, float height, float angle, out float left, out float top, out float boundsWidth, out float boundsHeight)
		{
			var topRight = new PointF(width, 0f);
			var bottomLeft = new PointF(0f, height);
			var bottomRight = new PointF(width, height);
			var rotatedTopRight = new PointF();
			var rotatedBottomLeft = new PointF();
			var rotatedBottomRight = new PointF();

			var cos = Math.Cos(angle * Math.PI / 180);
			var sin = Math.Sin(angle * Math.PI / 180);

			rotatedTopRight.X = (float)(topRight.X * cos - topRight.Y * sin);
			rotatedTopRight.Y = (float)(topRight.X * sin + topRight.Y * cos);
			rotatedBottomLeft.X = (float)(bottomLeft.X * cos - bottomLeft.Y * sin);
			rotatedBottomLeft.Y = (float)(bottomLeft.X * sin + bottomLeft.Y * cos);
			rotatedBottomRight.X = (float)(bottomRight.X * cos - bottomRight.Y * sin);
			rotatedBottomRight.Y = (float)(bottomRight.X * sin + bottomRight.Y * cos);

			// The 0 in each Min and Max stands for the unmoved top-left corner, so the origin
			// always lies inside the bounds.
			left = Math.Min(0, Math.Min(rotatedTopRight.X, Math.Min(rotatedBottomLeft.X, rotatedBottomRight.X)));
			boundsWidth = Math.Max(0, Math.Max(rotatedTopRight.X, Math.Max(rotatedBottomLeft.X, rotatedBottomRight.X))) - left;
			top = Math.Min(0, Math.Min(rotatedTopRight.Y, Math.Min(rotatedBottomLeft.Y, rotatedBottomRight.Y)));
			boundsHeight = Math.Max(0, Math.Max(rotatedTopRight.Y, Math.Max(rotatedBottomLeft.Y, rotatedBottomRight.Y))) - top;
		}

		/// <summary>
		/// Each axis is sorted on its own. For example, (5,1) and (2,3) become (2,1) and (5,3).
		/// </summary>
		public static void ConvertToLTRB(ref PointF topLeft, ref PointF rightBottom)
		{
			var left = topLeft.X;
			var top = topLeft.Y;
			var right = rightBottom.X;
			var bottom = rightBottom.Y;

			// Make sure that the first point is top and left
			if (left > right)
			{
				Swap(ref left, ref right);
			}
			if (top > bottom)
			{
				Swap(ref top, ref bottom);
			}

			topLeft = new PointF(left, top);
			rightBottom = new PointF(right, bottom);
		}

		static void Swap<T>(ref T first, ref T second)
		{
			var temp = first;
			first = second;
			second = temp;
		}

	}
}
