/*
 * Converts a PathEx into a GDI+ GraphicsPath. It flattens the segments into two parallel lists,
 * one of points and one of GDI+ point-type bytes, then builds the path from them with the mapped
 * fill mode. A null PathEx yields null. A path with no points yields an empty GraphicsPath that
 * still carries the fill mode.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Provides Path extension methods.
    /// </summary>
    public static class PathExtensions
    {
        /// <summary>
        /// These are GDI+ point-type values: 0 starts a figure, 1 and 3 mark line and cubic Bézier
        /// points, and 128 is the flag that closes a subpath; 129 is a line point with that flag
        /// already set.
        /// </summary>
        private const int PointTypeStart = 0;
        private const int PointTypeLine = 1;
        private const int PointTypeBezier = 3;
        private const int PointTypeEndSubPath = 128;
        private const int PointTypeLineEndSubPath = 129;

        /// <summary>
        /// Converts the specified <see cref="PathEx"/> to <see cref="GraphicsPath"/>.
        /// </summary>
        /// <param name="path">Path to convert.</param>
        /// <returns>The converted path.</returns>
        public static GraphicsPath ToGdi(this PathEx path)
        {
            List<Vector2> points;
            List<byte> types;
            if (path != null)
            {
                points = new List<Vector2>();
                types = new List<byte>();
                // Computed once for the whole path. When the path has more than two segments, a
                // closed figure made only of its start point gets an extra duplicate point instead
                // of having the start point itself flagged.
                var addBootCapToOpenSubPath = path.Segments.Count > 2;
                foreach (var segment in path.Segments)
                {
                    if (segment.Type == PathEx.SegmentType.MoveTo)
                    {
                        points.Add(segment.Point1);
                        types.Add(PointTypeStart);
                    }
                    else if (segment.Type == PathEx.SegmentType.LineTo)
                    {
                        points.Add(segment.Point1);
                        types.Add(PointTypeLine);
                    }
                    else if (segment.Type == PathEx.SegmentType.BezierTo)
                    {
                        // A cubic Bézier contributes its two control points and its end point,
                        // each typed 3, so GDI+ reads them as one curve from the previous point.
                        points.Add(segment.Point1);
                        points.Add(segment.Point2);
                        points.Add(segment.Point3);
                        types.Add(PointTypeBezier);
                        types.Add(PointTypeBezier);
                        types.Add(PointTypeBezier);
                    }
                    else if (segment.Type == PathEx.SegmentType.FigureEnd && segment.Closed)
                    {
                        // Example: in a path of three or more segments, a MoveTo at (5,5) followed
                        // directly by a closed FigureEnd appends (5,5) again, typed 129. For
                        // MoveTo, LineTo, closed FigureEnd, the last type 1 becomes 129. An open
                        // FigureEnd adds nothing.
                        if (addBootCapToOpenSubPath && types[types.Count - 1] == PointTypeStart)
                        {
                            points.Add(points[points.Count - 1]);
                            types.Add(PointTypeLineEndSubPath);
                        }
                        else
                            types[types.Count - 1] |= PointTypeEndSubPath;
                    }
                }
            }
            else
                return null;
            // Only Winding maps to Winding; every other fill mode becomes Alternate.
            var fillMode = path.FillMode == FillModeEx.Winding
                    ? FillMode.Winding
                    : FillMode.Alternate;
            return points.Count > 0
                ? new GraphicsPath(GrapeCity.ActiveReports.Drawing.PathExtensions.ToPoints(points.ToArray()), types.ToArray(), fillMode)
                : new GraphicsPath(fillMode);
        }

    }
}
