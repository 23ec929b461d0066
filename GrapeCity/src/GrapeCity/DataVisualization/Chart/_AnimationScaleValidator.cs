/*
 * Checks a value option used as an animation scale. Null and Pixel options pass, and Percentage
 * options pass when non-negative. Anything else is reported through the base error handler and
 * then replaced by a fallback when not in strict mode.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AnimationScaleValidator : _BaseValidator<IValueOption>
    {
        public _AnimationScaleValidator(bool strictMode = true) : base(strictMode) { }

        public override IValueOption validate(IValueOption value, string propName, object instance)
        {
            switch (value)
            {
                case null:
                    return null;
            }

            switch (value.type)
            {
                case ValueOptionType.Pixel:
                    return value;
                case ValueOptionType.Percentage:
                    if (value.value >= 0)
                    {
                        return value;
                    }

                    // In non-strict mode a negative percentage, e.g. -20, is replaced by the
                    // result of _percentageValueOption(1).
                    _processError(value, ErrorCode.UnexpectedValue);
                    return _ValueOptionExtension._percentageValueOption(1);
            }

            // Any other option type falls back to the property's current value, read from instance
            // by propName.
            _processError(value, ErrorCode.UnexpectedValue);
            return (IValueOption) _NativeExtension.getPropertyValue(instance, propName);
        }
    }
}
