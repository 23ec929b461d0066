/*
 * Fills in defaults on a path style object in place and returns that same object, passing null
 * straight through. A pattern fill or stroke is reported through _processError, and the defaults
 * are still applied afterwards.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PathWithStyleOptionStyleValidator : _BaseValidator<IStyleOption>
    {
        public _PathWithStyleOptionStyleValidator(bool strictMode = true) : base(strictMode) { }

        public override IStyleOption validate(IStyleOption style, string propName, dynamic instance)
        {
            if (style == null)
            {
                return null;
            }
            // Only plain colors fit a path style here, so a pattern in either slot is reported as
            // an unexpected value.
            if (style.fill is IPatternOption || style.stroke is IPatternOption)
            { // invalid value
                this._processError(style, ErrorCode.UnexpectedValue);
            }
            if (style.fill == null)
            { // default value
                style.fill = _CssColorOption._buildColorOption("#000000");
            }
            if (!style.strokeWidth.HasValue)
            {
                style.strokeWidth = 0d;
            }
            if (style.stroke == null)
            { // default value
                style.stroke = _CssColorOption._buildColorOption("none");
            }
            return style;
        }

    }
}
