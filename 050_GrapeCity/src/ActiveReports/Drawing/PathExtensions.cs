/*
 * Adapts `PointF` arguments to `PathEx`'s `Vector2`-based API by copying X and Y into a new vector
 * and forwarding to the matching `PathEx` method. It also converts single points and whole arrays
 * in both directions. `Scale` differs from the forwarding helpers: it reads the path's segments
 * and builds a new `PathEx` from scaled copies, keeping the source fill mode and leaving the
 * source's segment list untouched.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Drawing
{
    public static class PathExtensions
    {
        public static bool IsVisible(this PathEx path, PointF pt)
        {
            return path.IsVisible(new Vector2(pt.X, pt.Y));
        }

        public static void AddLines(this PathEx path, PointF[] linePoints)
        {
            path.AddLines(ToVectors(linePoints));
        }

        public static void AddCurve(this PathEx path, PointF[] points, float tension)
        {
            path.AddCurve(ToVectors(points), tension);
        }

        public static PointF ToPoint(this Vector2 pt)
        {
            return new PointF(pt.X, pt.Y);
        }

        public static Vector2 ToVector(this PointF pt)
        {
            return new Vector2(pt.X, pt.Y);
        }

        /// <summary>
        /// Allocates a new array of the same length, so an empty input yields an empty array; a
        /// null array throws `NullReferenceException` at `pts.Length`.
        /// </summary>
        public static Vector2[] ToVectors(this PointF[] pts)
        {
            var res = new Vector2[pts.Length];
            for (var i = 0; i < res.Length; i++)
            {
                var pt = pts[i];
                res[i] = new Vector2(pt.X, pt.Y);
            }
            return res;
        }

        /// <summary>
        /// Mirror of `ToVectors`: a new array of equal length with each vector's X and Y copied
        /// into a `PointF`.
        /// </summary>
        public static PointF[] ToPoints(this Vector2[] pts)
        {
            var res = new PointF[pts.Length];
            for (var i = 0; i < res.Length; i++)
            {
                var pt = pts[i];
                res[i] = new PointF(pt.X, pt.Y);
            }
            return res;
        }

        public static void AddBeziers(this PathEx path, PointF[] points)
        {
            path.AddBeziers(ToVectors(points));
        }

        public static void AddPolygon(this PathEx path, PointF[] pointData)
        {
            path.AddPolygon(ToVectors(pointData));
        }

        public static void AddLineTo(this PathEx path, PointF point)
        {
            path.AddLineTo(new Vector2(point.X, point.Y));
        }

        public static void AddLine(this PathEx path, PointF point1, PointF point2)
        {
            path.AddLine(new Vector2(point1.X, point1.Y), new Vector2(point2.X, point2.Y));
        }

        /// <summary>
        /// Scales about the origin with no translation: a point (10, 4) with `xScale` 2 and
        /// `yScale` 0.5 becomes (20, 2).
        /// </summary>
        public static PathEx Scale(this PathEx path, float xScale, float yScale)
        {
            var segments = path.Segments;
            var newSegments = new List<PathEx.Segment>(path.Segments.Count);
            foreach (var segment in segments)
            {
                var seg = segment;
                
                switch (seg.Type)
                {
                    // `MoveTo`, `LineTo` and any type not listed share this branch: `Type` and
                    // `Closed` are copied, only `Point1` is scaled, and `Point2` and `Point3` stay
                    // at their defaults.
                    case PathEx.SegmentType.MoveTo:
                    case PathEx.SegmentType.LineTo:
                    default:
                        newSegments.Add(new PathEx.Segment
                        {
                            Type = seg.Type,
                            Closed = seg.Closed,
                            Point1 = new Vector2(seg.Point1.X * xScale, seg.Point1.Y * yScale)
                        }); break;
                    // A Bezier segment stores three points, and all of them are scaled.
                    case PathEx.SegmentType.BezierTo:
                        newSegments.Add(new PathEx.Segment
                        {
                            Type = PathEx.SegmentType.BezierTo,
                            Closed = seg.Closed,
                            Point1 = new Vector2(seg.Point1.X * xScale, seg.Point1.Y * yScale),
                            Point2 = new Vector2(seg.Point2.X * xScale, seg.Point2.Y * yScale),
                            Point3 = new Vector2(seg.Point3.X * xScale, seg.Point3.Y * yScale)
                        }); break;
                    // A figure end is added as it is, with no point scaled.
                    case PathEx.SegmentType.FigureEnd:
                        newSegments.Add(seg); break;
                }
            }

            // The new path keeps the source's fill mode, so filling behaves the same after
            // scaling.
            return new PathEx(newSegments, path.FillMode);
        }
    }
}
