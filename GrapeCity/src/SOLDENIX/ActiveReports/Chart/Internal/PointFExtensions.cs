/*
 * Point helpers: Add sums coordinates component-wise, and TransformPoint applies a Matrix3x2 to
 * the point as a row vector, with M31 and M32 acting as translation.
 */
using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Chart.Internal;

internal static class PointFExtensions
{
	public static PointF Add(this PointF x, PointF y)
	{
		return new PointF(x.X + y.X, x.Y + y.Y);
	}

	public static PointF TransformPoint(PointF point, Matrix3x2 matrix)
	{
		return new PointF(point.X * matrix.M11 + point.Y * matrix.M21 + matrix.M31, point.X * matrix.M12 + point.Y * matrix.M22 + matrix.M32);
	}
}
