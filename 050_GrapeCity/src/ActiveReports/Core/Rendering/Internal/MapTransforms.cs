/*
 * Extension helpers let any IPointTransform map a single point or a rectangle, and be chained with
 * other transforms or translations. Concat wraps two transforms in a CompositeTransform, which
 * feeds the first one's output into the second. The offset helpers use Concat to place a
 * translation before or after an existing transform, so longer pipelines are built as nested
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class MapTransforms
    {
        public static PointF Transform(this IPointTransform t, PointF p)
        {
            return t.Transform(new[] { p }).First();
        }

        public static RectangleF Transform(this IPointTransform t, RectangleF bounds)
        {
            // Only the top-left and bottom-right corners are mapped, and the result spans their
            // images. The width or height comes out negative if the transform reverses an axis.
            var points = t.Transform(new[]
            {
                new PointF(bounds.Left, bounds.Top),
                new PointF(bounds.Right, bounds.Bottom)
            }).ToArray();

            var topLeft = points[0];
            var bottomRight = points[1];

            return new RectangleF(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
        }

        public static IPointTransform Concat(this IPointTransform first, IPointTransform next)
        {
            return new CompositeTransform(first, next);
        }

        public static IPointTransform PrependOffset(this IPointTransform transform, double offsetX, double offsetY)
        {
            var dx = (float)offsetX;
            var dy = (float)offsetY;
            // Here the offset runs first: PrependOffset(t, 10, 0) moves each point 10 units in x
            // and then applies t. A zero offset returns the transform itself, so no extra stage is
            // added.
            return Math.Abs(dx) > float.Epsilon || Math.Abs(dy) > float.Epsilon ?
                                                                                    AffineTransform.Offset(dx, dy).Concat(transform) : transform;
        }

        public static IPointTransform AppendOffset(this IPointTransform transform, double offsetX, double offsetY)
        {
            var dx = (float)offsetX;
            var dy = (float)offsetY;
            // Here the offset runs after the transform and moves its output.
            return Math.Abs(dx) > float.Epsilon || Math.Abs(dy) > float.Epsilon ?
                transform.Concat(AffineTransform.Offset(dx, dy)) : transform;
        }

        private class CompositeTransform : IPointTransform
        {
            private readonly IPointTransform _t1;
            private readonly IPointTransform _t2;

            public CompositeTransform(IPointTransform t1, IPointTransform t2)
            {
                if (t1 == null)
                {
                    throw new ArgumentNullException("t1");
                }
                if (t2 == null)
                {
                    throw new ArgumentNullException("t2");
                }

                _t1 = t1;
                _t2 = t2;
            }

            public IEnumerable<PointF> Transform(IEnumerable<PointF> points)
            {
                // Input goes through _t1 first; its output is then passed to _t2.
                return _t2.Transform(_t1.Transform(points));
            }
        }
    }
}
