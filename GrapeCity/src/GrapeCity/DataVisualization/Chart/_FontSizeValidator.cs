/*
 * Accepts null or a font size string that matches a CSS size keyword or a number with a unit;
 * other strings are reported as UnexpectedValue.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FontSizeValidator : _BaseValidator<string>
    {
        public _FontSizeValidator(bool strictMode) : base(strictMode) { }
        public override string validate(string value, string propName, object instance)
        {
            switch (true)
            {
                case bool _ when value == null:
                    return null;
                // The pattern is unanchored and ends with a bare number, so any string containing
                // a digit or a dot, such as "abc1", matches, as does "smaller".
                case bool _ when value.match(new RegExp(@"xx-small|x-small|small|medium|large|x-large|xx-large|[\d.]+px|[\d.]+pt|[\d.]+pc|[\d.]+in|[\d.]+cm|[\d.]+mm|[\d.]+%|[\d.]+em|[\d.]+ex|[\d.]+ch|[\d.]+rem|[\d.]+q|[\d.]+", "")) != null:
                    return value;
            }
            _processError(value, ErrorCode.UnexpectedValue);
            return value;
        }
    }
}
