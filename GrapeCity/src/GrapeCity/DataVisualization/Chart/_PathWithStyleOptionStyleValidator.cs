/*
 * Checks and completes a style option for a path, changing the given object in place and returning
 * it. A null style is returned unchanged. Pattern fills or strokes are reported as unexpected
 * values. Missing fill, stroke width and stroke are then filled in with defaults.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PathWithStyleOptionStyleValidator : _BaseValidator<IStyleOption>
    {
        public _PathWithStyleOptionStyleValidator(bool strictMode = true)
            : base(strictMode)
        {
        }

        public override IStyleOption validate(IStyleOption style, string propName, object instance)
        {
            if (style == null)
            {
                return null;
            }
            // Pattern values are only reported here and are not removed, so the checks below still
            // run on the same object.
            if (style.fill is IPatternOption || style.stroke is IPatternOption)
            {
                _processError(style, ErrorCode.UnexpectedValue);
            }
            // Defaults apply only to unset members, so values the caller supplied are kept.
            if (style.fill == null)
            {
                style.fill = _CssColorOption._buildColorOption("#000000");
            }
            // A null width becomes 0 rather than staying unset.
            double? strokeWidth = style.strokeWidth;
            if (!strokeWidth.HasValue)
            {
                style.strokeWidth = 0.0;
            }
            if (style.stroke == null)
            {
                style.stroke = _CssColorOption._buildColorOption("none");
            }
            return style;
        }
    }
}
