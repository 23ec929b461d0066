/*
 * Applies a 3x2 affine matrix to rectangles, sizes and points, using the row-vector convention of
 * System.Numerics. The rectangle and size overloads both go through the private point transform.
 * Only the quadrilateral overload keeps all four mapped corners.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Numerics;
using GrapeCity.Documents.Common;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class GeometryTransforms
    {
        public static RectangleF Transform(Matrix3x2 matrix, RectangleF bounds)
        {
            // Only the top-left and bottom-right corners are mapped, and they become the left,
            // top, right and bottom of the result.
            PointF start = Transform(matrix, bounds.Location);
            PointF end = Transform(matrix, new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height));
            return RectangleF.FromLTRB(start.X, start.Y, end.X, end.Y);
        }

        public static Quadrilateral TransformToQuadrilateral(Matrix3x2 matrix, RectangleF r)
        {
            return matrix.Transform(r);
        }

        public static SizeF Transform(Matrix3x2 matrix, SizeF size)
        {
            // A size is treated as a rectangle at the origin, so translation cancels. For example,
            // a scale of 2 plus a translation of 10 turns 3x4 into 6x8.
            return Transform(matrix, new RectangleF(PointF.Empty, size)).Size;
        }

        private static PointF Transform(Matrix3x2 matrix, PointF position)
        {
            float x = position.X;
            float y = position.Y;
            // Row vector times matrix: x' = x*M11 + y*M21 + M31 and y' = x*M12 + y*M22 + M32.
            return new PointF(x * matrix.M11 + y * matrix.M21 + matrix.M31, x * matrix.M12 + y * matrix.M22 + matrix.M32);
        }
    }
}
