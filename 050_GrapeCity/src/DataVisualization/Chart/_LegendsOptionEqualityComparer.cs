/*
 * Decides whether two legend layout options are equal by comparing position, alignment,
 * orientation and padding in turn, and returns false at the first difference.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendsOptionEqualityComparer : IEqualityComparer<ILegendsOption>
    {
        public static readonly _LegendsOptionEqualityComparer _legendsOptionEqualityComparer = new _LegendsOptionEqualityComparer();

        public bool _equalsWith(ILegendsOption a, ILegendsOption b)
        {
            if (a == b) return true;
            if (a == null) return false;
            if (b == null) return false;

            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.left, b.left)) return false;

            // Horizontal alignment counts only when no explicit left is set; if both lefts are 10,
            // differing groupHAlign values are ignored.
            if (!a.left.HasValue && a.groupHAlign != b.groupHAlign) return false;

            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.top, b.top)) return false;

            // Likewise, vertical alignment is compared only when top is unset on both.
            if (!a.top.HasValue && a.groupVAlign != b.groupVAlign) return false;

            if (a.groupOrientation != b.groupOrientation) return false;

            if (!_PaddingOptionEqualityComparer._paddingOptionEqualityComparer._equalsWith(a.groupPadding, b.groupPadding)) return false;

            return true;
        }
    }
}
