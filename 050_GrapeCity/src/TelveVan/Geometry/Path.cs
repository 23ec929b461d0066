using System.Collections.Generic;

namespace TelveVan.Geometry
{
    /// <summary>
    /// A polygon made of one or more contours: outer rings and the holes inside them.
    /// </summary>
    internal sealed class Path
    {
        private readonly List<Contour> _contours = new List<Contour>();

        public void Add(Contour contour)
        {
            _contours.Add(contour);
        }

        public int GetNumPaths()
        {
            return _contours.Count;
        }

        public Contour GetPath(int index)
        {
            return _contours[index];
        }

        internal IList<Contour> Contours => _contours;

        /// <summary>
        /// Marks each contour that lies inside an odd number of the others as a hole, and turns
        /// outer rings counter-clockwise and holes clockwise.
        /// </summary>
        public void ComputeHoles()
        {
            foreach (var contour in _contours)
            {
                if (contour.Count == 0)
                    continue;
                var probe = contour.PointList[0];
                int depth = 0;
                foreach (var other in _contours)
                {
                    if (!ReferenceEquals(other, contour) && other.Count > 2 && other.Contains(probe))
                        depth++;
                }
                contour.IsHole = depth % 2 == 1;
                bool counterClockwise = contour.SignedArea2() > 0;
                if (counterClockwise == contour.IsHole)
                    contour.PointList.Reverse();
            }
        }
    }
}
