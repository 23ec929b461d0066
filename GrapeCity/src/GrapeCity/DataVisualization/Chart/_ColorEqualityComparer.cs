/*
 * Exposes one shared static comparer instance for IColor values.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ColorEqualityComparer : _ObjectEqualityComparer<IColor>
    {
        public static readonly _ColorEqualityComparer _colorEqualityComparer = new _ColorEqualityComparer();
    }
}
