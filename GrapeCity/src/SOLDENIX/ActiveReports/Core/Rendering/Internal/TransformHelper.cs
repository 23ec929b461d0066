/*
 * Extension helpers that apply an IPointTransform to a point or a rectangle and chain transforms;
 * Concat runs the first transform and then the second, and the offset helpers add a translation
 * before or after an existing transform.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TransformHelper
	{
		public static PointF Transform(this IPointTransform transform, PointF src)
		{
			return transform.Transform(new[] { src }).First();
		}

		public static RectangleF Transform(this IPointTransform transform, RectangleF r)
		{
			// Only the top-left and bottom-right corners are transformed, so the result is the box
			// between them; if the transform flips an axis, width or height comes out negative.
			PointF[] transformed = transform.Transform(new[] { new PointF(r.Left, r.Top), new PointF(r.Right, r.Bottom) }).ToArray();
			var p1 = transformed[0];
			var p2 = transformed[1];

			return new RectangleF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
		}

		public static IPointTransform Concat(this IPointTransform t1, IPointTransform t2)
		{
			return new CompoundTransformation(t1, t2);
		}

		public static IPointTransform PrependOffset(this IPointTransform transformation, double dx,
			double dy)
		{
			var dxf = (float)dx;
			var dyf = (float)dy;

			// Offsets below float.Epsilon after the cast to float are skipped and the original
			// transform is returned; otherwise the shift happens before the transformation.
			return Math.Abs(dxf) > float.Epsilon || Math.Abs(dyf) > float.Epsilon
				? MatrixTransform.Offset(dxf, dyf).Concat(transformation)
				: transformation;
		}

		public static IPointTransform AppendOffset(this IPointTransform transformation, double dx,
			double dy)
		{
			var dxf = (float)dx;
			var dyf = (float)dy;

			// As in PrependOffset, but the shift is applied to the already-transformed points.
			return Math.Abs(dxf) > float.Epsilon || Math.Abs(dyf) > float.Epsilon
				? transformation.Concat(MatrixTransform.Offset(dxf, dyf))
				: transformation;
		}

		private class CompoundTransformation : IPointTransform
		{
			private readonly IPointTransform _t1;
			private readonly IPointTransform _t2;

			public CompoundTransformation(IPointTransform t1, IPointTransform t2)
			{
				if (t1 == null)
				{
					throw new ArgumentNullException(nameof(t1));
				}

				if (t2 == null)
				{
					throw new ArgumentNullException(nameof(t2));
				}

				_t1 = t1;
				_t2 = t2;
			}

			public IEnumerable<PointF> Transform(IEnumerable<PointF> points)
			{
				// t1 runs first and its output feeds t2; evaluation is only as lazy as the inner
				// transforms.
				return _t2.Transform(_t1.Transform(points));
			}
		}
	}
}
