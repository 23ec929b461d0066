/*
 * Translates a PathEx segment list into a path on a GcGraphics surface, replaying MoveTo, LineTo
 * and BezierTo segments as figure commands and FigureEnd segments as figure ends. ToGcPath walks
 * the segments once, calling EndFigure and AddSegment in order. Where a MoveTo starts a new figure
 * without a preceding FigureEnd, it inserts one and returns a rebuilt PathEx to the caller through
 * the ref parameter.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core.Canvas;
using GrapeCity.Documents.Drawing;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Paths
{
    internal static class PathConverter
    {
        internal static IPath ToGcPath(ref PathEx pathEx, GcGraphics graphics)
        {
            IPath path = graphics.CreatePath();
            path.SetFillMode(pathEx.FillMode == FillModeEx.Winding ? FillMode.Winding : FillMode.Alternate);
            var segmentsChanged = false;
            // Starts true so that a leading MoveTo does not end a figure that was never begun.
            var figureEnded = true;
            var segments = pathEx.Segments.ToList();
            for (var i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];
                // A MoveTo while a figure is still open implicitly ends that figure, using the
                // MoveTo's own Closed flag.
                if (segment.Type == PathEx.SegmentType.FigureEnd || (!figureEnded && segment.Type == PathEx.SegmentType.MoveTo))
                {
                    EndFigure(path, segment);
                    if (segment.Type == PathEx.SegmentType.FigureEnd)
                    {
                        figureEnded = true;
                        continue;
                    }
                    segmentsChanged = true;
                    // Example: MoveTo, LineTo, MoveTo, LineTo gets a FigureEnd at index 2, giving
                    // five segments; ++i then points back at the MoveTo, so it is still added
                    // below.
                    segments.Insert(i, new PathEx.Segment
                    {
                        Closed = segment.Closed,
                        Type = PathEx.SegmentType.FigureEnd
                    });
                    ++i;
                }
                AddSegment(path, segment, graphics); figureEnded = false;
            }

            // If the last figure is left open, it is ended as open; an empty segment list skips
            // this.
            if (!figureEnded && pathEx.Segments.Count > 0) { path.EndFigure(FigureEnd.Open); }
            if (!path.IsClosed) { path.Close(); }
            if (segmentsChanged) { pathEx = new PathEx(segments, pathEx.FillMode); }

            return path;
        }
        private static void AddSegment(IPath path, PathEx.Segment segment, GcGraphics graphics)
        {
            if (path == null || graphics == null) { return; }
            if (segment.Type == PathEx.SegmentType.MoveTo) { path.BeginFigure(Converter.ToPoint(segment.Point1, graphics.Resolution)); }
            else if (segment.Type == PathEx.SegmentType.LineTo) { path.AddLine(Converter.ToPoint(segment.Point1, graphics.Resolution)); }
            else if (segment.Type == PathEx.SegmentType.BezierTo) { path.AddBezier(Converter.ToPoint(segment.Point1, graphics.Resolution), Converter.ToPoint(segment.Point2, graphics.Resolution), Converter.ToPoint(segment.Point3, graphics.Resolution)); }
        }

        private static void EndFigure(IPath path, PathEx.Segment segment)
        {
            if (path == null) { return; }
            if (segment.Type == PathEx.SegmentType.FigureEnd || segment.Type == PathEx.SegmentType.MoveTo) { path.EndFigure(segment.Closed ? FigureEnd.Closed : FigureEnd.Open); }
        }
    }
}
