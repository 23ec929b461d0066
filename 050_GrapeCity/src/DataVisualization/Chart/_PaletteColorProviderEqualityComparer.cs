/*
 * Decides whether two palette color providers are equal. Two nulls count as equal, exactly one
 * null as unequal, and the same instance as equal. Otherwise their color option lists are compared
 * by the shared color option array comparer.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _PaletteColorProviderEqualityComparer : IEqualityComparer<IPaletteColorProvider>
    {
        /// <summary>
        /// Single shared instance, created once in the static constructor.
        /// </summary>
        public static readonly _PaletteColorProviderEqualityComparer _paletteColorProviderEqualityComparer;

        public bool _equalsWith(IPaletteColorProvider a, IPaletteColorProvider b)
        {
            if (a == null && b == null)
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }
            if ((object)a == (object)b)
            {
                return true;
            }
            return _ColorOptionEqualityComparer
                ._colorOptionArrayEqualityComparer._equalsWith(a._colorOptions, b._colorOptions);
        }

        static _PaletteColorProviderEqualityComparer()
        {
            _paletteColorProviderEqualityComparer = new _PaletteColorProviderEqualityComparer();
        }
    }
}
