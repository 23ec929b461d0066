/*
 * Compares two color options by working out which kind both are (pattern, CSS color, linear
 * gradient or radial gradient) and handing them to that kind's comparer. A shared instance and an
 * array comparer built on it are exposed as static fields, so other comparers, such as the palette
 * item comparer, reuse the same rule.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ColorOptionEqualityComparer : IEqualityComparer<IColorOption>
    {
        public static readonly _ColorOptionEqualityComparer _colorOptionEqualityComparer = new _ColorOptionEqualityComparer();

        public static readonly _ArrayEqualityComparer<IColorOption> _colorOptionArrayEqualityComparer = new _ArrayEqualityComparer<IColorOption>(_colorOptionEqualityComparer);

        public bool _equalsWith(IColorOption a, IColorOption b)
        {
            // Reference equality is checked first, so two nulls or one instance compare equal
            // before the null checks reject a single null.
            if (a == b) return true;
            if (a == null) return false;
            if (b == null) return false;

            if (a is IPatternOption pa && b is IPatternOption pb)
            {
                return PatternOptionEqualityComparer.Default._equalsWith(pa, pb);
            }
            else if (a is ICssColorOption ca && b is ICssColorOption cb)
            {
                return CssColorOptionEqualityComparer.Default._equalsWith(ca, cb);
            }
            else if (a is ILinearGradientOption la && b is ILinearGradientOption lb)
            {
                return LinearGradientOptionEqualityComparer.Default._equalsWith(la, lb);
            }
            else if (a is IRadialGradientOption ra && b is IRadialGradientOption rb)
            {
                return RadialGradientOptionEqualityComparer.Default._equalsWith(ra, rb);
            }

            // Options of different kinds never match, and neither do options of a kind no branch
            // tests; for example, a CSS color against a linear gradient is false.
            return false;
        }
    }
}
