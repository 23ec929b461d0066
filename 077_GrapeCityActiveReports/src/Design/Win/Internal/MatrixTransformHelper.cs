/*
 * Applies Matrix3x2 transforms to GDI+ rectangles, sizes and points, using the row-vector form in
 * which a point's new X is X*M11 + Y*M21 + M31.
 */
using System.Drawing;
using System.Numerics;
using GrapeCity.Documents.Common;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class MatrixTransformHelper
	{
		public static RectangleF Transform(Matrix3x2 matrix, RectangleF rect)
		{
			// Only the top-left and bottom-right corners are mapped; e.g. scale 2 with offset
			// (10,0) turns (1,1,3,3) into (12,2,6,6).
			var locationTransformed = Transform(matrix, rect.Location);
			var sizeTransformed = Transform(matrix, new PointF(rect.X + rect.Width, rect.Y + rect.Height));
			return RectangleF.FromLTRB(locationTransformed.X, locationTransformed.Y, sizeTransformed.X, sizeTransformed.Y);
		}

		public static Quadrilateral TransformToQuadrilateral(Matrix3x2 matrix, RectangleF rect)
		{
			return matrix.Transform(rect);
		}

		public static SizeF Transform(Matrix3x2 matrix, SizeF size)
		{
			// Placing the size at the origin makes the offset cancel, so only the linear part of
			// the matrix reaches the result.
			return Transform(matrix, new RectangleF(PointF.Empty, size)).Size;
		}

		private static PointF Transform(Matrix3x2 transform, PointF point)
		{
			return new PointF(
				point.X * transform.M11 + point.Y * transform.M21 + transform.M31,
				point.X * transform.M12 + point.Y * transform.M22 + transform.M32);
		}
	}
}
