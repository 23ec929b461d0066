// Stand-in for GrapeCity.Documents.Common.Quadrilateral and Drawing.Extensions.Transform (the maker's document
// library is not served): a rectangle's four corners after a transform, and their bounds.
using System;
using System.Drawing;
using System.Numerics;

namespace GrapeCity.Documents.Common
{
    public struct Quadrilateral
    {
        public Quadrilateral(PointF p0, PointF p1, PointF p2, PointF p3) { P0 = p0; P1 = p1; P2 = p2; P3 = p3; }

        public PointF P0 { get; }
        public PointF P1 { get; }
        public PointF P2 { get; }
        public PointF P3 { get; }

        /// <summary>The smallest upright rectangle holding the four corners.</summary>
        public RectangleF ToRect()
        {
            float left = Math.Min(Math.Min(P0.X, P1.X), Math.Min(P2.X, P3.X));
            float top = Math.Min(Math.Min(P0.Y, P1.Y), Math.Min(P2.Y, P3.Y));
            float right = Math.Max(Math.Max(P0.X, P1.X), Math.Max(P2.X, P3.X));
            float bottom = Math.Max(Math.Max(P0.Y, P1.Y), Math.Max(P2.Y, P3.Y));
            return RectangleF.FromLTRB(left, top, right, bottom);
        }
    }
}

namespace GrapeCity.Documents.Drawing
{
    public static class Extensions
    {
        /// <summary>The corners of r transformed by m (row vectors: point times matrix).</summary>
        public static Common.Quadrilateral Transform(this Matrix3x2 m, RectangleF r)
        {
            PointF T(float x, float y) { var v = Vector2.Transform(new Vector2(x, y), m); return new PointF(v.X, v.Y); }
            return new Common.Quadrilateral(T(r.Left, r.Top), T(r.Right, r.Top), T(r.Right, r.Bottom), T(r.Left, r.Bottom));
        }

        /// <summary>The point p transformed by m (a row vector times the matrix).</summary>
        public static PointF Transform(this Matrix3x2 m, PointF p)
        {
            var v = Vector2.Transform(new Vector2(p.X, p.Y), m);
            return new PointF(v.X, v.Y);
        }
    }
}
