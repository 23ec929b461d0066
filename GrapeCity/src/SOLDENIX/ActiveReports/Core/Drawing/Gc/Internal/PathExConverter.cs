/*
 * Builds a GcGraphics path from a PathEx segment list, scaling every point by the graphics
 * resolution. MoveTo, LineTo and BezierTo add drawing steps, and a FigureEnd ends the current
 * figure as open or closed. A MoveTo that arrives while a figure still has segments first ends
 * that figure, using the MoveTo's own Closed flag. For each such case, an explicit FigureEnd is
 * inserted into a working copy. If any were inserted, the caller's PathEx is replaced through the
 * ref parameter, so its segments match the figures that were built.
 */
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core.Canvas;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal
{
    internal static class PathExConverter
    {
        /// <summary>
        /// Create GC figure based on segments and fill mode
        /// </summary>
        internal static IPath ToGcPath(ref PathEx pathEx, GcGraphics gcGraphics)
        {
            var path = gcGraphics.CreatePath();
            path.SetFillMode(pathEx.FillMode == FillModeEx.Winding ? FillMode.Winding : FillMode.Alternate);
            bool needToFix = false;
            bool emptyFigure = true;
            // Works on a copy so that insertions don't touch the caller's segments until the final
            // replacement.
            var pathExSegments = pathEx.Segments.ToList();
            for (var i = 0; i < pathExSegments.Count; i++)
            {
                var s = pathExSegments[i];
                // A MoveTo that opens the very first figure, or that follows a FigureEnd, skips
                // this branch and just begins a figure.
                if (s.Type == PathEx.SegmentType.FigureEnd || !emptyFigure && s.Type == PathEx.SegmentType.MoveTo)
                {
                    //some closed figure, or it's beginning a new one
                    ApplyFigureEnd(path, s);

                    // FigureEnd is never passed to ApplySegment; the next segment starts with
                    // emptyFigure set.
                    if (s.Type == PathEx.SegmentType.FigureEnd)
                    {
                        emptyFigure = true;
                        continue;
                    }

                    //if the figure was open, new figure will be opened anyway
                    //insert extra FigureEnd
                    needToFix = true;
                    // Example: MoveTo A, LineTo B, MoveTo C, LineTo D: at i=2 a FigureEnd is
                    // inserted at index 2, i becomes 3 (still MoveTo C), C begins the new figure,
                    // and the list ends with five segments.
                    pathExSegments.Insert(i, new PathEx.Segment() { Closed = s.Closed, Type = PathEx.SegmentType.FigureEnd });
                    i++;
                }

                ApplySegment(path, s, gcGraphics);
                emptyFigure = false;
            }

            // A trailing figure with no FigureEnd is always ended as open.
            if (!emptyFigure && pathEx.Segments.Count > 0)
            {
                //close last path if it wasn't closed
                path.EndFigure(FigureEnd.Open);
            }

            if (!path.IsClosed)
            {
                //set figure end for the whole path
                path.Close();
            }

            if (needToFix)
            {
                // Keeps the original fill mode.
                pathEx = new PathEx(pathExSegments, pathEx.FillMode);
            }

            return path;
        }

        /// <summary>
        /// Segment types other than the three handled here add nothing, and a null path or graphics
        /// makes the call a no-op.
        /// </summary>
        private static void ApplySegment(IPath? path, PathEx.Segment segment, GcGraphics gcGraphics)
        {
            if (path == null || gcGraphics == null)
            {
                return;
            }

            if (segment.Type == PathEx.SegmentType.MoveTo)
            {
                path.BeginFigure(segment.Point1.ToPoint(gcGraphics.Resolution));
            }
            else if (segment.Type == PathEx.SegmentType.LineTo)
            {
                path.AddLine(segment.Point1.ToPoint(gcGraphics.Resolution));
            }
            else if (segment.Type == PathEx.SegmentType.BezierTo)
            {
                path.AddBezier(segment.Point1.ToPoint(gcGraphics.Resolution), segment.Point2.ToPoint(gcGraphics.Resolution), segment.Point3.ToPoint(gcGraphics.Resolution));
            }
        }

        private static void ApplyFigureEnd(IPath path, PathEx.Segment segment)
        {
            if (path == null)
            {
                return;
            }

            if (segment.Type == PathEx.SegmentType.FigureEnd || segment.Type == PathEx.SegmentType.MoveTo)
            {
                // For a MoveTo, the incoming segment's Closed flag decides how the previous figure
                // ends.
                path.EndFigure(segment.Closed ? FigureEnd.Closed : FigureEnd.Open);
            }
        }
    }
}
