/*
 * Validates a size that may be a pixel, a percentage or the enum value 0, and returns either the
 * input or a substitute. Percentages are clamped to 0..1, pixels pass through, and enums other
 * than 0 are reset to 0. Any other type falls back to the property's current value on the owning
 * instance, and null passes through.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueOptionWithPixelPercentageAutoValidator : _BaseValidator<IValueOption>
    {
        public _ValueOptionWithPixelPercentageAutoValidator(bool strictMode = true) : base(strictMode)
        {
        }

        public override IValueOption validate(IValueOption value, string propName, object instance)
        {
            if (value == null)
            {
                return null;
            }

            if (value.type == ValueOptionType.Percentage)
            {
                // Example: a percentage of 1.5 is reported and replaced by a new percentage of 1,
                // while -0.2 becomes 0.
                if (value.value < 0)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    return _ValueOptionExtension._percentageValueOption(0);
                }

                if (value.value > 1)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    return _ValueOptionExtension._percentageValueOption(1);
                }

                return value;
            }

            if (value.type == ValueOptionType.Pixel)
            {
                return value;
            }

            if (value.type == ValueOptionType.Enum)
            {
                if (value.value == 0)
                {
                    return value;
                }

                this._processError(value, ErrorCode.UnexpectedValue);
                // The replacement enum is built with this validator's own strict mode.
                return new _ValueOption((JsonElement?)null, this._strictMode) { type = ValueOptionType.Enum, value = 0 };
            }

            this._processError(value, ErrorCode.UnexpectedValue);
            // Reads the property named propName from instance, so the existing value is kept when
            // the new one has an unsupported type.
            return (IValueOption)_NativeExtension.getPropertyValue(instance, propName);
        }
    }
}
