/*
 * Extension helpers that add two PointF values and apply a Matrix3x2 affine transform (rotation,
 * scale, then translation) to a point.
 */
using System.Drawing;
using System.Numerics;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal static class PointFExtensions
	{
		public static PointF Add(this PointF x, PointF y)
		{
			return new PointF(x.X + y.X, x.Y + y.Y);
		}
		public static PointF Transform(PointF position, Matrix3x2 matrix)
		{
			return new PointF(position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M31,
				   position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M32);
		}
	}
}
