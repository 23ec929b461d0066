/*
 * Compares coordinate values through a shared static instance: two nulls are equal, a null and a
 * non-null are not, and any two centers are equal whatever numbers they store.
 */
using GrapeCity.DataVisualization.TypeScript;
    
namespace GrapeCity.DataVisualization.Chart
{
    public class _CoordinateValueEqualityComparer : IEqualityComparer<ICoordinateValue>
    {
        public static readonly _CoordinateValueEqualityComparer _coordinateValueEqualityComparer = new _CoordinateValueEqualityComparer();
        public bool _equalsWith(ICoordinateValue a, ICoordinateValue b)
        {
            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;
            if (a._center() && b._center())
                return true;
            // A center compared with a non-center falls through to this comparison of x and y.
            if (a.x != b.x)
                return false;
            return a.y == b.y;
        }
    }
}
