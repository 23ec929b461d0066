/*
 * Normalizes a gradient's position list toward two positions on different axes. A null or empty
 * list becomes two default positions. A single position gets a partner on the other axis with
 * offset 0.5. A pair is checked and, when its first keyword is Top or Bottom, reversed. Longer
 * lists are reported as UnexpectedValue.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _GradientPositionsValidator : _BaseValidator<List<IGradientPositionOption>>
    {
        public _GradientPositionsValidator(bool strictMode) : base(strictMode) { }

        public override List<IGradientPositionOption> validate(List<IGradientPositionOption> value, string propName, object instance)
        {
            List<IGradientPositionOption> result;
            switch (true)
            {
                case bool _ when value == null || value.Count == 0:
                    result = new List<IGradientPositionOption>();
                    // This early return skips the axis check below for the defaults.
                    result.push(new _GradientPositionOption(null, false), new _GradientPositionOption(null, false));
                    return result;
                case bool _ when value.Count == 1:
                    IGradientPositionOption position1 = new _GradientPositionOption(null, false);
                    // For example, [Left] becomes [Left, Top at 0.5]; a keyword that is neither
                    // horizontal nor vertical leaves the added position at its defaults.
                    switch (value.get(0).keyword)
                    {
                        case GradientPositionKeyword.Left:
                        case GradientPositionKeyword.Right:
                            position1.keyword = GradientPositionKeyword.Top;
                            position1.offset = 0.5;
                            break;
                        case GradientPositionKeyword.Top:
                        case GradientPositionKeyword.Bottom:
                            position1.keyword = GradientPositionKeyword.Left;
                            position1.offset = 0.5;
                            break;
                    }
                    // The caller's list is modified in place, and the two-entry check below then
                    // runs on it.
                    value.push(position1);
                    break;
            }

            GradientPositionKeyword keyword1, keyword2;
            switch (true)
            {
                case bool _ when value.Count == 2:
                    keyword1 = value.get(0).keyword;
                    keyword2 = value.get(1).keyword;
                    bool isHorizontal1 = keyword1 == GradientPositionKeyword.Left || keyword1 == GradientPositionKeyword.Right;
                    bool isHorizontal2 = keyword2 == GradientPositionKeyword.Left || keyword2 == GradientPositionKeyword.Right;
                    bool isVertical1 = keyword1 == GradientPositionKeyword.Top || keyword1 == GradientPositionKeyword.Bottom;
                    bool isVertical2 = keyword2 == GradientPositionKeyword.Top || keyword2 == GradientPositionKeyword.Bottom;
                    switch (true)
                    {
                        // Two keywords on the same axis, such as Left and Right, always throw
                        // regardless of strict mode, naming the second keyword.
                        case bool _ when (isHorizontal1 && isHorizontal2) || (isVertical1 && isVertical2):
                            string keyword = _NativeExtension._enumValueToString((int)value.get(1).keyword, typeof(GradientPositionKeyword));
                            throw new OptionError(ErrorCode.WrongGradientPosition, new object[] { keyword });
                        // For example, [Top, Left] is reversed in place to [Left, Top].
                        case bool _ when isVertical1:
                            value.reverse();
                            return value;
                        default:
                            return value;
                    }
                default:
                    // Lists of more than two positions reach this branch; in non-strict mode they
                    // are returned unchanged.
                    this._processError(value, ErrorCode.UnexpectedValue);
                    break;
            }
            return value;
        }
    }
}
