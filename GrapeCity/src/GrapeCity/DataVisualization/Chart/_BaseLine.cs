/*
 * Keeps a piecewise-linear line of points ordered by x, which starts as a flat line at baseValue
 * spanning the whole double range. _takeSegment copies the part between two x values and
 * interpolates new end points where start or end falls inside an edge. _mergeSegment splices a
 * segment into the line. It keeps old points left of the segment's first x and right of its last
 * x, and adds interpolated or step points where the segment's ends meet old edges.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BaseLine
	{
		private List<IPoint> _points_0;
		public List<IPoint> _points()
		{
			return _points_0;
		}
		public _BaseLine(double baseValue) {
			// The extreme end points let any finite start or end be interpolated.
			this._points_0 = new List<IPoint> { new Point(double.MinValue, baseValue), new Point(double.MaxValue, baseValue) };
		}
		public List<IPoint> _takeSegment(double start, double end) {
			var pts = _points();
			var segment = new List<IPoint>();
			// Set once the end is reached, so later points are skipped.
			bool processed = false;
			int i = 0;
			for (; i < pts.Count(); i++)
			{
				var current = pts.get(i);
				if (processed || current.x < start)
				{
					continue;
				}
				IPoint prev = null;
				if (i > 0) {
					prev = pts.get(i - 1);
				}
				IPoint next = null;
				if (i < pts.Count() - 1) {
					next = pts.get(i + 1);
				}
				if (current.x == start)
				{
					// With several points at start, only the last one is kept.
					if (next == null || next.x > start)
					{
						segment.push(current.clone());
					}
					continue;
				}
				if (segment.Count == 0)
				{
					if (prev != null && prev.x < start)
					{
						// Example: prev (0,0), current (10,20) and start 5 give (5,10).
						segment.push(new Point(start, (((current.y - prev.y) / (current.x - prev.x)) * (start - prev.x)) + prev.y));
					}
					else if (pts.Count() <= 0)
					{
						throw new AssertError(ErrorCode.UnexpectedEmptyArray);
					}
				}
				if (current.x < end)
				{
					segment.push(current.clone());
				}
				else if (current.x == end)
				{
					// With several points at end, only the first one is kept.
					if (prev == null || prev.x < end)
					{
						segment.push(current.clone());
						processed = true;
					}
				}
				else if (prev != null && prev.x < end)
				{
					segment.push(new Point(end, (((current.y - prev.y) / (current.x - prev.x)) * (end - prev.x)) + prev.y));
					processed = true;
				}
				else if (pts.Count() <= 0)
				{
					throw new AssertError(ErrorCode.UnexpectedEmptyArray);
				}
			}
			return segment;
		}
		public void _mergeSegment(List<IPoint> segment) {
			if (segment.Count <= 0) {
				return;
			}
			var pts = new List<IPoint>();
			var chartPts = this._points();
			var merged = false;
			var started = true;
			var p11 = segment.get(0);
			var p12 = segment.get(segment.Count - 1);
			for (var i = 0; i < chartPts.Count; i += 1) {
				var p1 = chartPts.get(i);
				IPoint prev = null;
				if (i > 0) {
					prev = chartPts.get(i - 1);
				}
				IPoint next = null;
				if (i < chartPts.Count - 1) {
					next = chartPts.get(i + 1);
				}
				// Old points left of the segment's first x are copied unchanged.
				if (p1.x < p11.x) {
					pts.push(p1.clone());
				}
				else if (!merged) {
					if (p1.x == p11.x) {
						// An old point at the segment's first x is kept only when its y differs,
						// forming a vertical step into the segment.
						if (p1.y != p11.y) {
							pts.push(p1.clone());
						}
					}
					else if (prev != null && prev.x < p11.x) {
						pts.push(new Point(p11.x, (((p1.y - prev.y) / (p1.x - prev.x)) * (p11.x - prev.x)) + prev.y));
					}
					pts.push(segment.toArray());
					merged = true;
				}
				if (!merged) {
					continue;
				}
				if (p1.x == p12.x) {
					// The right end is handled once, and only at the last old point sharing that
					// x.
					if (started && next != null && next.x != p12.x) {
						if (p1.y != p12.y) {
							pts.push(p1.clone());
						}
						started = false;
					}
				}
				else if (p12.x < p1.x) {
					if (started) {
						if (prev != null && prev.x < p12.x) {
							// The old line is cut at the segment's last x, so later old points
							// continue from there.
							pts.push(new Point(p12.x, (((p1.y - prev.y) / (p1.x - prev.x)) * (p12.x - prev.x)) + prev.y));
						}
						started = false;
					}
					pts.push(p1.clone());
				}
			}
			this._points_0 = pts;
		}
	}
}
