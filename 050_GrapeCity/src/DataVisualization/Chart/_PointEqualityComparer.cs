/*
 * Shares ready-made comparers for single points and for point arrays.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _PointEqualityComparer : _ObjectEqualityComparer<IPoint>
    {
        public static readonly _PointEqualityComparer _pointEqualityComparer = new _PointEqualityComparer();
        /// <summary>
        /// The array comparer checks elements with the single-point comparer.
        /// </summary>
        public static readonly _ArrayEqualityComparer<IPoint> _pointArrayEqualityComparer =
            new _ArrayEqualityComparer<IPoint>(_pointEqualityComparer);
    }
}
