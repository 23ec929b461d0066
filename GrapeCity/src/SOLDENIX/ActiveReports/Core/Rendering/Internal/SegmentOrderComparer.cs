using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Sweep line.
    ///  This comparer puts the current point and the other point of the segment in the BST.
    ///  The comparer is able to compare both segments, including the ones that cross the current one.
    /// </summary>
    internal class SegmentOrderComparer : IComparer<SweepEdge>
    {
        private SegmentOrderComparer()
        {
        }

        /// <summary>
        /// Segments that are not collinear are ordered by which side of one segment the other's
        /// point falls on, and the earlier vertex is used as the reference. Collinear segments fall
        /// back to vertex order.
        /// </summary>
        public int Compare(SweepEdge a, SweepEdge b)
        {
            if (a == b)
                return 0;
            if (!a.IsCollinearTo(b))
            {
                // collinear overlapping points
                if (a.Point == b.Point)
                {
                    if (!a.IsLeftSide(b.Other.Point))
                        return 1;
                    return -1;
                }
                if (VertexOrderComparer.Comparer.Compare(a, b) < 0)
                {
                    if (!a.IsLeftSide(b.Point))
                        return 1;
                    return -1;
                }
                else
                {
                    if (b.IsLeftSide(a.Point))
                        return 1;
                    return -1;
                }
            }
            return VertexOrderComparer.Comparer.Compare(a, b);
        }

        public static readonly SegmentOrderComparer Comparer = new SegmentOrderComparer();
    }
}
