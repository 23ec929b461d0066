/*
 * Stores a polygon as vertices taken from a flat x,y coordinate list and answers point-in-polygon
 * and bounding-box queries; Empty has no vertices, so it contains no point and its bounding rect
 * is all zeros.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.Viewer.Common
{
    internal sealed class Polygon
    {
        /// <summary>
        /// Built by the private constructor, which leaves _points empty.
        /// </summary>
        public static readonly Polygon Empty = new Polygon();
        private readonly IList<PointF> _points;

        private Polygon()
        {
            _points = new List<PointF>();
        }

        public Polygon(IList<float> coordinates)
        {
            // Integer division pairs the values, so a trailing odd coordinate is dropped: 7 values
            // give 3 points.
            int pointCount = coordinates.Count/2;
            _points = new List<PointF>(pointCount);
            for (int i = 0; i < pointCount; i++)
            {
                _points.Add(new PointF(coordinates[2*i], coordinates[2*i + 1]));
            }
        }

        public bool Contains(float x, float y)
        {
            //based on "Many points in the polygon" algrorithm

            if (_points.Count < 3)
                return false;

            var current = new PointF(x, y);
            bool result = false;
            // Starting from the last vertex makes the first edge the closing one, so every side of
            // the polygon is tested.
            PointF prev = _points[_points.Count - 1];

            foreach (PointF point in _points)
            {
                PointF bottomEdge, topEdge;

                if (point.X > prev.X)
                {
                    bottomEdge = prev;
                    topEdge = point;
                }
                else
                {
                    bottomEdge = point;
                    topEdge = prev;
                }

                // An edge counts when it straddles the vertical line through x, and the half-open
                // comparison makes a shared vertex count once. Because topEdge.X exceeds
                // bottomEdge.X there, the cross-multiplied test holds exactly when y is less than
                // the edge's y at x. An odd count of such edges means the point is inside.
                if ((point.X < current.X) == (current.X <= prev.X)
                    && ((current.Y - bottomEdge.Y)*(topEdge.X - bottomEdge.X)
                        < (topEdge.Y - bottomEdge.Y)*(current.X - bottomEdge.X)))
                {
                    result = !result;
                }

                prev = point;
            }

            return result;
        }

        public Rect GetBoundingRect()
        {
            if (_points.Count == 0)
                return new Rect(0, 0, 0, 0);

            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;

            foreach (var p in _points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }

            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
