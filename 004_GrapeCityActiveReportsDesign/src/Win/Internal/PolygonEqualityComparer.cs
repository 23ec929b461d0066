/*
 * Treats two polygons as equal when all eight geometric values match exactly. It is used to drop
 * duplicate regions in a HashSet.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class PolygonEqualityComparer : IEqualityComparer<Polygon>
    {
        public bool Equals(Polygon a, Polygon b)
        {
            // A null on either side gives false, including when both are null.
            if (a == null || b == null)
                return false;

            if (a.Height == b.Height
                && a.Width == b.Width
                && a.Right == b.Right
                && a.Bottom == b.Bottom
                && a.Top == b.Top
                && a.Left == b.Left
                && a.X == b.X
                && a.Y == b.Y)
                return true;

            return false;
        }

        public int GetHashCode(Polygon obj)
        {
            // Mixes the same eight values that Equals compares, so polygons it calls equal get the
            // same hash. Overflow wraps silently in the default unchecked context.
            int hash = 17;

            hash = hash * 23 + obj.Height.GetHashCode();
            hash = hash * 23 + obj.Width.GetHashCode();
            hash = hash * 23 + obj.Right.GetHashCode();
            hash = hash * 23 + obj.Bottom.GetHashCode();
            hash = hash * 23 + obj.Top.GetHashCode();
            hash = hash * 23 + obj.Left.GetHashCode();
            hash = hash * 23 + obj.X.GetHashCode();
            hash = hash * 23 + obj.Y.GetHashCode();

            return hash;
        }
    }
}
