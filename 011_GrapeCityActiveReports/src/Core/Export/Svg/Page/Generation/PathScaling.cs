/*
 * Produces a copy of a path in which every segment point has gone through Converter.ToPoint at a
 * given dpi (96 by default). Each segment's Type and Closed flag and the path's FillMode are kept.
 * ScalePath walks the segments in order and builds a new PathEx from the converted list, with
 * ConvertSegment handling one segment.
 */
namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Drawing.Core.Canvas;

    internal static class PathScaling
    {
        internal static PathEx ScalePath(PathEx p, float dpi = 96f)
        {
            // A null or empty segment list returns the input instance itself, not a copy.
            if (p.Segments == null || p.Segments.Count <= 0)
            {
                return p;
            }

            var pathPoints = new System.Collections.Generic.List<PathEx.Segment>();
            foreach (var seg in p.Segments)
            {
                var s = ConvertSegment(seg, dpi);
                pathPoints.Add(s);
            }

            return new PathEx(pathPoints, p.FillMode);
        }

        private static PathEx.Segment ConvertSegment(PathEx.Segment s, float dpi)
        {
            var pt1 = Converter.ToPoint(s.Point1, dpi);
            var pt2 = Converter.ToPoint(s.Point2, dpi);
            var pt3 = Converter.ToPoint(s.Point3, dpi);

            return new PathEx.Segment
            {
                Closed = s.Closed,
                Point1 = new System.Numerics.Vector2(pt1.X, pt1.Y),
                Point2 = new System.Numerics.Vector2(pt2.X, pt2.Y),
                Point3 = new System.Numerics.Vector2(pt3.X, pt3.Y),
                Type = s.Type
            };
        }
    }
}
