/*
 * Measures positions along a PathEx made of MoveTo and LineTo segments. GetTotalLength sums line
 * lengths on a flattened copy. GetOffsetLine walks the path to find which LineTo segment contains
 * a given distance from the start. LocationAngleAtOffset uses that segment to interpolate a point
 * and direction, and OffsetOnPath reports whether the distance lands on that segment; these two
 * walk the path as given, without flattening.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using System.Linq;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class PathGeometryExtensions
    {
        internal const float SplineApproximatePrecision = 1f;

        public static float GetTotalLength(this PathEx path)
        {
            // A clone is flattened so the caller's path keeps its curves; segments other than
            // MoveTo and LineTo add nothing to the total.
            var flat = path.Clone();
            flat.Flatten(SplineApproximatePrecision);

            float total = 0;
            Vector2 p = Vector2.Zero;
            foreach (var s in flat.Segments)
            {
                switch (s.Type)
                {
                    case PathEx.SegmentType.MoveTo:
                        p = s.Point1;
                        break;
                    case PathEx.SegmentType.LineTo:
                        total += (s.Point1 - p).Length();
                        p = s.Point1;
                        break;
                }
            }

            return total;
        }

        public static void LocationAngleAtOffset(this PathEx path, double offset, out PointF point, out float angle)
        {
            point = PointF.Empty;
            angle = 0;

            float total = 0;
            Vector2 p1 = Vector2.Zero;
            Vector2 p2 = Vector2.Zero;
            // Example: for MoveTo(0,0), LineTo(3,4), LineTo(3,10) and offset 7, GetOffsetLine
            // returns index 2 with t equal to 5. Then p2 is (3,4), total is 6, the remaining
            // offset 2 gives point (3,6), and the angle is 90 degrees. An index of 0 leaves p2 at
            // the origin.
            int index = GetOffsetLine(path, offset, out var t);
            if (index < 0)
                return;

            p1 = path.Segments.ElementAt(index).Point1;
            if (index > 0)
            {
                p2 = path.Segments.ElementAt(index - 1).Point1;
            }

            total = (p1 - p2).Length();
            offset -= t;
            point = new PointF((float)(p2.X + offset/total * (p1.X - p2.X)), (float)(p2.Y + offset/total * (p1.Y - p2.Y)));
            angle = (float) (Math.Atan2(p1.Y - p2.Y, p1.X - p2.X) * 180 / Math.PI);
        }

        public static bool OffsetOnPath(this PathEx path, double offset)
        {
            float total = 0;
            double t = 0;
            Vector2 p1 = Vector2.Zero;
            Vector2 p2 = Vector2.Zero;
            int index = GetOffsetLine(path, offset, out t);
            if (index < 0)
                return false;

            p1 = path.Segments.ElementAt(index).Point1;
            if (index > 0)
            {
                p2 = path.Segments.ElementAt(index - 1).Point1;
            }

            total = (p1 - p2).Length();
            offset -= t;
            // A negative offset reaches this point through the first LineTo with t equal to 0 and
            // is rejected by the lower bound.
            return offset >= 0 && offset <= total;
        }

        /// <summary>
        /// The index counts every segment, MoveTo included, so it can index path.Segments directly;
        /// -1 means the offset is at or beyond the total line length.
        /// </summary>
        private static int GetOffsetLine(this PathEx path, double offset, out double t)
        {
            // the segement that offset is located
            int index = 0;
            // the total length before the offset
            t = 0;
            Vector2 p = Vector2.Zero;
            foreach (var s in path.Segments)
            {
                switch (s.Type)
                {
                    case PathEx.SegmentType.MoveTo:
                        p = s.Point1;
                        break;
                    case PathEx.SegmentType.LineTo:
                        float d = (s.Point1 - p).Length();
                        if (t + d > offset)
                        {
                            return index;
                        }
                        else
                        {
                            t += d;
                        }
                        p = s.Point1;
                        break;
                }
                index++;
            }

            return -1;
        }
    }
}
