using System.Collections.Generic;
using System.Numerics;

namespace TelveVan.Geometry
{
    /// <summary>
    /// One closed ring of points of a <see cref="Path"/>; the last point joins back to the first.
    /// </summary>
    internal sealed class Contour
    {
        private readonly List<Vector2> _points = new List<Vector2>();

        public Contour(Path owner)
        {
            Owner = owner;
        }

        public Path Owner { get; }

        /// <summary>
        /// Set by <see cref="Path.ComputeHoles"/>: true when the ring lies inside an odd number of
        /// the other rings of its path.
        /// </summary>
        public bool IsHole { get; internal set; }

        public int Count => _points.Count;

        public void Add(Vector2 point)
        {
            _points.Add(point);
        }

        public IEnumerable<Vector2> Points()
        {
            return _points;
        }

        internal List<Vector2> PointList => _points;

        /// <summary>
        /// Twice the signed area: positive when the points run counter-clockwise in a y-up frame.
        /// </summary>
        internal double SignedArea2()
        {
            double sum = 0;
            for (int i = 0, j = _points.Count - 1; i < _points.Count; j = i++)
                sum += (double)_points[j].X * _points[i].Y - (double)_points[i].X * _points[j].Y;
            return sum;
        }

        /// <summary>
        /// Even-odd test of a point against this ring.
        /// </summary>
        internal bool Contains(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = _points.Count - 1; i < _points.Count; j = i++)
            {
                Vector2 a = _points[i], b = _points[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
