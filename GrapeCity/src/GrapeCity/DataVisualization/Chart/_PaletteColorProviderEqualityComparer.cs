/*
 * Compares palette color providers by their color option lists, so two distinct providers built
 * from equal palettes count as equal; one shared static instance serves every caller.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{

    public class _PaletteColorProviderEqualityComparer : IEqualityComparer<IPaletteColorProvider>
    {

        public static readonly _PaletteColorProviderEqualityComparer _paletteColorProviderEqualityComparer = new _PaletteColorProviderEqualityComparer();

        public bool _equalsWith(IPaletteColorProvider a, IPaletteColorProvider b)
        {
            if (a == null && b == null)
                return true;
            if (a == null)
                return false;
            if (b == null)
                return false;
            // A shared reference returns early, before the list comparison.
            if ((object)a == (object)b)
                return true;
            return _ColorOptionEqualityComparer._colorOptionArrayEqualityComparer._equalsWith(a._colorOptions, b._colorOptions);
        }
    }
}
