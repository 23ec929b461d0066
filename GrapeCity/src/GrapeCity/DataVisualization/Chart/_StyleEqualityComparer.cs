/*
 * Decides whether two IStyle values are equal by comparing their fields in a fixed order: fill,
 * stroke, font, text decoration and writing mode. It returns false at the first field that
 * differs. Fill and stroke colors are compared by the shared _ColorEqualityComparer instance. One
 * shared instance of this comparer is held in a static field that the static constructor sets.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _StyleEqualityComparer : IEqualityComparer<IStyle>
    {
        /// <summary>
        /// Set once by the static constructor, so it is ready before any code can read it.
        /// </summary>
        public static readonly _StyleEqualityComparer _styleEqualityComparer;
        
        public bool _equalsWith(IStyle a, IStyle b)
        {
            // If both are null they count as equal; if only one is null they are unequal.
            if (ReferenceEquals(a, null))
            {
                return ReferenceEquals(b, null);
            }
            if (ReferenceEquals(b, null))
            {
                return false;
            }
            // The same instance is trivially equal, so the field-by-field checks are skipped.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            double? by = a.fillOpacity;
            double? cb = b.fillOpacity;
            // Both checks are needed because GetValueOrDefault maps null to 0. For null against
            // 0.0, both defaults are 0, but HasValue differs, so the result is false. Two NaN
            // values also compare unequal, because NaN != NaN.
            if (by.GetValueOrDefault() != cb.GetValueOrDefault() || by.HasValue != cb.HasValue)
            {
                return false;
            }
            // Colors are delegated to the color comparer instead of using the != operator.
            if (!_ColorEqualityComparer._colorEqualityComparer._equalsWith(a.fill, b.fill))
            {
                return false;
            }

            // The same locals are reused with their roles swapped; the check is symmetric, so the
            // result is unaffected.
            cb = a.strokeOpacity;
            by = b.strokeOpacity;
            if (cb.GetValueOrDefault() != by.GetValueOrDefault() || cb.HasValue != by.HasValue)
            {
                return false;
            }
            if (!_ColorEqualityComparer._colorEqualityComparer._equalsWith(a.stroke, b.stroke))
            {
                return false;
            }

            by = a.strokeWidth;
            cb = b.strokeWidth;
            if (by.GetValueOrDefault() != cb.GetValueOrDefault() || by.HasValue != cb.HasValue)
            {
                return false;
            }
            if (a.strokeDasharray != b.strokeDasharray)
            {
                return false;
            }

            bool? cc = a.scalingStroke;
            bool? cd = b.scalingStroke;
            if (cc.GetValueOrDefault() != cd.GetValueOrDefault() || cc.HasValue != cd.HasValue)
            {
                return false;
            }
            // The font fields and strokeDasharray are compared with their own types' != operators.
            if (a.fontFamily != b.fontFamily)
            {
                return false;
            }
            if (a.fontSize != b.fontSize)
            {
                return false;
            }
            if (a.fontWeight != b.fontWeight)
            {
                return false;
            }

            FontStyle? ce = a.fontStyle;
            FontStyle? cg = b.fontStyle;
            if (ce.GetValueOrDefault() != cg.GetValueOrDefault() || ce.HasValue != cg.HasValue)
            {
                return false;
            }

            cb = a.textOpacity;
            by = b.textOpacity;
            if (cb.GetValueOrDefault() != by.GetValueOrDefault() || cb.HasValue != by.HasValue)
            {
                return false;
            }
            // Unlike fill and stroke, textFill is compared with its type's != operator, not the
            // color comparer.
            if (a.textFill != b.textFill)
            {
                return false;
            }

            cd = a.textOverline;
            cc = b.textOverline;
            if (cd.GetValueOrDefault() != cc.GetValueOrDefault() || cd.HasValue != cc.HasValue)
            {
                return false;
            }

            cc = a.textLineThrough;
            cd = b.textLineThrough;
            if (cc.GetValueOrDefault() != cd.GetValueOrDefault() || cc.HasValue != cd.HasValue)
            {
                return false;
            }

            cd = a.textUnderline;
            cc = b.textUnderline;
            if (cd.GetValueOrDefault() != cc.GetValueOrDefault() || cd.HasValue != cc.HasValue)
            {
                return false;
            }

            TextWritingMode? ch = a.textWritingMode;
            TextWritingMode? ci = b.textWritingMode;
            // This is the last field, so its result is returned directly; true means every earlier
            // check passed.
            return ch.GetValueOrDefault() == ci.GetValueOrDefault() && ch.HasValue == ci.HasValue;
        }

        static _StyleEqualityComparer()
        {
            _styleEqualityComparer = new _StyleEqualityComparer();
        }
    }
}
