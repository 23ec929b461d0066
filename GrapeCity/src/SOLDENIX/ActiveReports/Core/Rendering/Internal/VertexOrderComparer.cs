using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Orders sweep edges by the coordinates of their points.
    /// </summary>
    internal class VertexOrderComparer : IComparer<SweepEdge>
    {
        private VertexOrderComparer()
        {
        }

        /// <summary>
        /// Orders sweep nodes by x, then by y. At equal coordinates, right-end nodes sort before
        /// left-end nodes.
        /// </summary>
        public int Compare(SweepEdge a, SweepEdge b)
        {
            System.Numerics.Vector2 pointA = a.Point;
            System.Numerics.Vector2 pointB = b.Point;

            //compare x
            if (pointA.X < pointB.X)
                return -1;
            if (pointA.X > pointB.X)
                return 1;
            // compare y
            if (pointA.Y < pointB.Y)
                return -1;
            if (pointA.Y > pointB.Y)
                return 1;

            // Only one node of a segment is added to the tree at a time. If we get two nodes with
            // the same coordinates, they must belong to to different segments. We return a value
            // that won't allow us to compare the two segments further.
            if (a.Left != b.Left)
            {
                // this is a defined behavior.The comparer will check if the left node. Find the other
                // node of a segment - the right point. After the comparer has found the second
                // point, it won't compare the points of this segment because they are know to be at
                // the same coordinates.
                if (a.Left)
                    return 1;
                return -1;
            }
            // Two left nodes at the same point are ordered by which side of a the other end of b
            // lies on.
            if (!a.IsLeftSide(b.Other.Point))
                return 1;
            return -1;
        }

        public static readonly VertexOrderComparer Comparer = new VertexOrderComparer();
    }
}
