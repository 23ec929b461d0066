/*
 * Keeps a baseline as a list of points ordered by x, starting as a flat line at a given value
 * across the whole double range. _takeSegment copies the stretch between two x values, adding
 * interpolated points where it cuts. _mergeSegment splices a segment's points in place of the old
 * points it covers, interpolating where the old line is cut. Two points with the same x form a
 * vertical step.
 */
#nullable disable
#pragma warning disable 8607
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseLine
    {
        private List<IPoint> _points_container;

        public List<IPoint> _points()
        {
            return this._points_container;
        }

        public _BaseLine(double baseValue)
        {
            // The ends at double.MinValue and double.MaxValue let any start or end fall between
            // points; with baseValue 0, _takeSegment(1, 3) interpolates through them and returns
            // (1, 0) and (3, 0).
            this._points_container = new List<IPoint>
        {
            new Point(double.MinValue, baseValue),
            new Point(double.MaxValue, baseValue)
        };
        }

        public List<IPoint> _takeSegment(double start, double end)
        {
            var _p = _points();
            var seg = new List<IPoint>();
            var segEnd = false;
            for (var i = 0; i < _p.Count; i++)
            {
                var cur = ArrayExtension.get(_p, i);
                if (segEnd)
                    continue;
                if (cur.x < start)
                    continue;
                // At a step exactly at start, only the last point with that x is taken, so the
                // copy begins from the value after the step.
                if (cur.x == start)
                {
                    var next = i < _p.Count - 1 ? ArrayExtension.get(_p, i + 1) : null;
                    if (next == null || next.x > start)
                        ArrayExtension.push(seg, cur.clone());
                }
                else if (start < cur.x)
                {
                    var prev = i > 0 ? ArrayExtension.get(_p, i - 1) : null;
                    // A point at start is interpolated only while nothing has been taken and the
                    // previous point lies left of start.
                    if (!(seg.Count > 0) && prev != null && prev.x < start)
                        ArrayExtension.push(seg, new Point(start, ((cur.y - prev.y) / (cur.x - prev.x)) * (start - prev.x) + prev.y));
                    if (cur.x < end)
                    {
                        ArrayExtension.push(seg, cur.clone());
                    }
                    else if (cur.x == end)
                    {
                        // At a step exactly at end, only the first point with that x is taken, and
                        // segEnd then skips every later point.
                        if (prev == null || prev.x < end)
                        {
                            ArrayExtension.push(seg, cur.clone());
                            segEnd = true;
                        }
                    }
                    else if (end < cur.x)
                    {
                        if (prev != null && prev.x < end)
                        {
                            ArrayExtension.push(seg, new Point(end, ((cur.y - prev.y) / (cur.x - prev.x)) * (end - prev.x) + prev.y));
                            segEnd = true;
                        }
                    }
                }
            }
            return seg;
        }

        public void _mergeSegment(List<IPoint> segment)
        {
            if (!(segment.Count > 0))
                return;
            var result = new List<IPoint>();
            var _p = this._points();
            var first = false;
            var rightOpen = true;
            var p1 = ArrayExtension.get(segment, 0);
            var p2 = ArrayExtension.get(segment, segment.Count - 1);
            for (var i = 0; i < _p.Count; i++)
            {
                var cur = ArrayExtension.get(_p, i);
                var prev = i > 0 ? ArrayExtension.get(_p, i - 1) : null;
                if (cur.x < p1.x)
                {
                    ArrayExtension.push(result, cur.clone());
                }
                else if (cur.x == p1.x)
                {
                    // Only the first old point at p1.x triggers the splice, and later old points
                    // with that x are dropped. An old point whose y differs is kept before the
                    // segment, so the line steps onto it.
                    if (!first)
                    {
                        if (cur.y != p1.y)
                            ArrayExtension.push(result, cur.clone());
                        ArrayExtension.push(result, ArrayExtension.toArray(segment));
                        first = true;
                    }
                }
                else if (!first && p1.x < cur.x)
                {
                    // When p1.x falls between old points, the old line's value there is
                    // interpolated and kept before the segment.
                    if (prev != null && prev.x < p1.x)
                        ArrayExtension.push(result, new Point(p1.x, ((cur.y - prev.y) / (cur.x - prev.x)) * (p1.x - prev.x) + prev.y));
                    ArrayExtension.push(result, ArrayExtension.toArray(segment));
                    first = true;
                }

                if (!first)
                    continue;
                if (cur.x == p2.x)
                {
                    if (rightOpen)
                    {
                        var next = i < _p.Count - 1 ? ArrayExtension.get(_p, i + 1) : null;
                        // The last old point at p2.x is kept when its y differs, so the line steps
                        // back down from the segment's end; rightOpen then marks the right cut as
                        // done.
                        if (next != null && next.x != p2.x)
                        {
                            if (cur.y != p2.y)
                                ArrayExtension.push(result, cur.clone());
                            rightOpen = false;
                        }
                    }
                }
                else if (p2.x < cur.x)
                {
                    if (rightOpen)
                    {
                        // The old line's value at p2.x is interpolated as the return step, and
                        // every later old point is copied.
                        if (prev != null && prev.x < p2.x)
                            ArrayExtension.push(result, new Point(p2.x, ((cur.y - prev.y) / (cur.x - prev.x)) * (p2.x - prev.x) + prev.y));
                        rightOpen = false;
                    }
                    ArrayExtension.push(result, cur.clone());
                }
            }
            // A new list replaces the old one, so lists returned earlier by _points keep the old
            // points.
            this._points_container = result;
        }
    }
}
