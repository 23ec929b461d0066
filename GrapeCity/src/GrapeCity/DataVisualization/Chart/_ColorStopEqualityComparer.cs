/*
 * Provides shared comparers for single IColorStop values and for arrays of them; the array
 * comparer is built on the element comparer.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ColorStopEqualityComparer : _ObjectEqualityComparer<IColorStop>
    {
        public static readonly _ColorStopEqualityComparer _colorStopEqualityComparer = new _ColorStopEqualityComparer();
        /// <summary>
        /// This must stay below the element comparer, because static initializers run in textual
        /// order and the element comparer would otherwise still be null here.
        /// </summary>
        public static readonly _ArrayEqualityComparer<IColorStop> _colorStopArrayEqualityComparer = new _ArrayEqualityComparer<IColorStop>(_ColorStopEqualityComparer._colorStopEqualityComparer);
    }
}
