/*
 * Turns a flat coordinate list into polygon vertices, then answers point hit tests with an
 * even-odd crossing count and gives the bounding box of the vertices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class PolygonShape
	{
		private PolygonShape()
		{}

		public PolygonShape(IList<float> coordinates)
		{
			// Coordinates are read as x,y pairs, and integer division drops an odd trailing value,
			// so five numbers give two points.
			var pointsCount = coordinates.Count / 2;
			_points = new List<PointF>(pointsCount);
			for (int i = 0; i < pointsCount; i++)
				_points.Add(new PointF(coordinates[2 * i], coordinates[2 * i + 1]));
		}

		public bool Contains(float x, float y)
		{
			// Fewer than three points enclose no area, so nothing is ever inside.
			if(_points.Count < 3)
				return false;

			PointF p = new PointF(x, y), a, b;
			bool intersectionOfSemipline = false;
			PointF lastPoint = _points[_points.Count - 1];

			foreach (PointF currentPoint in _points)
			{
				if (currentPoint.X > lastPoint.X)
				{
					a = lastPoint;
					b = currentPoint;
				}
				else
				{
					a = currentPoint;
					b = lastPoint;
				}

				// An edge counts when its half-open X span holds p.X, so a shared vertex is
				// counted once, and when it lies at greater Y than p there; ordering a left of b
				// keeps that comparison's sign right.
				if ((currentPoint.X < p.X) == (p.X <= lastPoint.X) && (p.Y - a.Y) * (b.X - a.X) < (b.Y - a.Y) * (p.X - a.X))
					intersectionOfSemipline = !intersectionOfSemipline;

				lastPoint = currentPoint;
			}

			// An odd number of crossings means the point is inside.
			return intersectionOfSemipline;
		}

		public Rect GetBoundingRect()
		{
			// Starting at the first point keeps the origin out of the box; points at (5,5) and
			// (10,10) give (5,5,5,5).
			float left = _points.Count > 0 ? _points[0].X : 0, top = _points.Count > 0 ? _points[0].Y : 0, right = left, bottom = top;
			foreach (PointF point in _points)
			{
				left = Math.Min(left, point.X);
				top = Math.Min(top, point.Y);
				right = Math.Max(right, point.X);
				bottom = Math.Max(bottom, point.Y);
			}
			return new Rect(left, top, right - left, bottom - top);
		}

		private readonly IList<PointF> _points;

		public static readonly PolygonShape Empty = new PolygonShape();
	}
}
