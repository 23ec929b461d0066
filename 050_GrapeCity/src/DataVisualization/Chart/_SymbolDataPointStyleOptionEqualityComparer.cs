/*
 * Compares only the symbol members of two data-point style options, so options that differ in fill
 * or stroke but share their symbol settings count as equal here. Equality needs the same
 * reference, or both non-null with matching symbol fill and stroke colors, size, opacities, dash
 * pattern and stroke width.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SymbolDataPointStyleOptionEqualityComparer : IEqualityComparer<IDataPointStyleOption>
    {
        public static readonly _SymbolDataPointStyleOptionEqualityComparer _symbolDataPointStyleOptionEqualityComparer =
            new _SymbolDataPointStyleOptionEqualityComparer();

        public bool _equalsWith(IDataPointStyleOption a, IDataPointStyleOption b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null) return false;
            if (b == null) return false;
            if (!_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.symbolFill, b.symbolFill))
                return false;
            if (!_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.symbolStroke, b.symbolStroke))
                return false;
            // Size, both opacities, dash pattern and stroke width are compared with != on their
            // declared types instead of a helper comparer.
            if (a.symbolSize != b.symbolSize) return false;
            if (a.symbolOpacity != b.symbolOpacity) return false;
            if (a.symbolStrokeOpacity != b.symbolStrokeOpacity) return false;
            if (a.symbolStrokeDasharray != b.symbolStrokeDasharray) return false;
            if (a.symbolStrokeWidth != b.symbolStrokeWidth) return false;
            return true;
        }
    }
}
