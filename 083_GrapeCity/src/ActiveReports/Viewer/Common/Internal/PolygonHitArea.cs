/*
 * Stores a polygon as float points built from a flat list of x, y coordinates. It tests whether a
 * point lies inside the polygon by even-odd ray crossing, and it gives the axis-aligned box around
 * the vertices as a Rect. The points are fixed at construction and only read afterwards, so
 * Contains and GetBoundingRect can be called in any order.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class PolygonHitArea
    {
        /// <summary>
        /// Shared instance with no points: Contains is false for every point, and GetBoundingRect
        /// yields a zero-size rectangle at (0,0).
        /// </summary>
        public static readonly PolygonHitArea Empty = new PolygonHitArea();

        private readonly IList<PointF> _points;

        private PolygonHitArea()
        {
            _points = new List<PointF>();
        }

        public PolygonHitArea(IList<float> coordinates)
        {
            // Coordinates are read as x0, y0, x1, y1 and so on; integer division drops an odd
            // trailing value, so five values give two points.
            var pointsCount = coordinates.Count / 2;
            _points = new List<PointF>(pointsCount);
            for (var i = 0; i < pointsCount; i++)
            {
                _points.Add(
                    new PointF(
                        coordinates[2 * i],
                        coordinates[2 * i + 1]));
            }
        }

        public bool Contains(float x, float y)
        {
            // Fewer than three vertices enclose no area, so every test point is outside.
            if (_points.Count < 3)
                return false;

            var test = new PointF(x, y);
            var result = false;
            // Starting from the last vertex makes the first edge the closing one, from last to
            // first, so the wrap-around edge is tested too.
            var p1 = _points[_points.Count - 1];
            foreach (var currentPoint in _points)
            {
                PointF e1;
                PointF e2;

                // Orders the endpoints so e1 has the smaller or equal X, which keeps the sign of
                // the cross-product test below the same whatever the edge direction.
                if (currentPoint.X > p1.X)
                {
                    e1 = p1;
                    e2 = currentPoint;
                }
                else
                {
                    e1 = currentPoint;
                    e2 = p1;
                }

                // True when the edge straddles the vertical line through the test X, with one
                // endpoint strictly left of it and the other at or right of it. Vertical edges
                // never pass, and the half-open bounds stop a vertex lying exactly on that line
                // from being counted twice.
                if (currentPoint.X < test.X == test.X <= p1.X)
                {
                    // Flips the result when the test point lies below the edge line at that X.
                    // Example: square (0,0),(10,0),(10,10),(0,10) and point (5,5): only the two
                    // horizontal edges straddle X=5, and the point is below the top edge only, so
                    // the result flips once to true.
                    if ((test.Y - e1.Y) * (e2.X - e1.X) < (e2.Y - e1.Y) * (test.X - e1.X))
                        result = !result;
                }

                p1 = currentPoint;
            }

            return result;
        }

        public Rect GetBoundingRect()
        {
            // Seeding the extremes from the first vertex keeps the box from stretching to the
            // origin; with no points the result is a zero-size rect at (0,0).
            float x = _points.Count > 0 ? _points[0].X : 0;
            float y = _points.Count > 0 ? _points[0].Y : 0;
            float right = x;
            float bottom = y;
            foreach (var currentPoint in _points)
            {
                x = System.Math.Min(x, currentPoint.X);
                y = System.Math.Min(y, currentPoint.Y);
                right = System.Math.Max(right, currentPoint.X);
                bottom = System.Math.Max(bottom, currentPoint.Y);
            }
            return new Rect(x, y, right - x, bottom - y);
        }
    }
}
