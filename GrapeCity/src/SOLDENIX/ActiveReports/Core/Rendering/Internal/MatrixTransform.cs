/*
 * Applies a fixed 2D affine matrix to map points, with a factory for pure translation.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class MatrixTransform : IPointTransform
	{
		private readonly Matrix3x2 _transform;

		public MatrixTransform(Matrix3x2 transform)
		{
			_transform = transform;
		}

		public static MatrixTransform Offset(float dx, float dy)
		{
			// Under the System.Numerics row-vector convention the third row is the translation, so
			// (x, y) becomes (x + dx, y + dy).
			return new MatrixTransform(new Matrix3x2(
				1, 0,
				0, 1,
				dx, dy));
		}

		public IEnumerable<PointF> Transform(IEnumerable<PointF> points)
		{
			// Materializes the points into an array for MatrixEx.TransformPoints, so the result is
			// computed eagerly rather than lazily.
			var result = points.Select(p => new PointF(p.X, p.Y)).ToArray();
			MatrixEx.TransformPoints(_transform, result);

			return result;
		}
	}
}
