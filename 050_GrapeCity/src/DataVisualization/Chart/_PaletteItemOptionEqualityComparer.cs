/*
 * Compares palette items by type, then data value, then color, passing the last two to the
 * data-value and color comparers. An array comparer built on the shared instance lets arrays of
 * palette items be compared with the same rule.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PaletteItemOptionEqualityComparer : IEqualityComparer<IPaletteItemOption>
    {
        public static readonly _PaletteItemOptionEqualityComparer _paletteItemOptionEqualityComparer = new _PaletteItemOptionEqualityComparer();

        public static readonly _ArrayEqualityComparer<IPaletteItemOption> _paletteItemOptionArrayEqualityComparer = new _ArrayEqualityComparer<IPaletteItemOption>(_paletteItemOptionEqualityComparer);

        public bool _equalsWith(IPaletteItemOption a, IPaletteItemOption b)
        {
            if (a == b) return true;
            if (a == null) return false;
            if (b == null) return false;

            if (a.type != b.type) return false;

            if (!_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(a.data, b.data)) return false;

            // The color check comes last and decides the result once type and data already match.
            return _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.color, b.color);
        }
    }
}
