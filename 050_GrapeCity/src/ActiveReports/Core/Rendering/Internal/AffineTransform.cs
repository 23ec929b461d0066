/*
 * Applies a fixed 3x2 affine matrix to point sequences. Offset builds a pure translation.
 * Transform copies the input into a new array, transforms it through MatrixEx and returns that
 * array.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class AffineTransform : IPointTransform
    {
        private readonly Matrix3x2 _matrix;

        public AffineTransform(Matrix3x2 matrix)
        {
            _matrix = matrix;
        }

        public static AffineTransform Offset(float dx, float dy)
        {
            // Identity scale with dx, dy in the translation row: offsetting (2, 3) by (10, -1)
            // gives (12, 2).
            return new AffineTransform(new Matrix3x2(1, 0, 0, 1, dx, dy));
        }

        public IEnumerable<PointF> Transform(IEnumerable<PointF> points)
        {
            var input = points.Select(a => new PointF(a.X, a.Y)).ToArray();
            MatrixEx.TransformPoints(_matrix, input);

            return input;
        }
    }
}
