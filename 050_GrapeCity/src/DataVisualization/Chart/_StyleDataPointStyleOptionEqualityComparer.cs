/*
 * Decides whether two data-point style options look alike. They must be the same reference, or
 * both non-null with equal fill and stroke colors, opacity, stroke opacity, dash pattern and
 * stroke width. Checks run in order and stop at the first mismatch.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StyleDataPointStyleOptionEqualityComparer : IEqualityComparer<IDataPointStyleOption>
    {
        public static readonly _StyleDataPointStyleOptionEqualityComparer _styleDataPointStyleOptionEqualityComparer = new _StyleDataPointStyleOptionEqualityComparer();

        public bool _equalsWith(IDataPointStyleOption a, IDataPointStyleOption b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null) return false;
            if (b == null) return false;
            if (!_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.fill, b.fill)) return false;
            if (!_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.stroke, b.stroke)) return false;
            // Opacity, stroke opacity and dash pattern are compared with the != operator of their
            // declared types, while the colors and the stroke width go through helper comparisons.
            if (a.opacity != b.opacity) return false;
            if (a.strokeOpacity != b.strokeOpacity) return false;
            if (a.strokeDasharray != b.strokeDasharray) return false;
            if (!_StrokeWidthOptionExtension._equalsStrokeWidthOption(a.strokeWidth, b.strokeWidth)) return false;
            return true;
        }
    }
}
