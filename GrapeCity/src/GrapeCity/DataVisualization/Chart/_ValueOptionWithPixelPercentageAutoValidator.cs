/*
 * Checks a value option by its type. Percentages are clamped to 0 through 1, and pixels pass
 * unchecked, including negative ones. An Enum passes only with value 0. Any other type is reported
 * and replaced by whatever instance currently holds under propName, so the stored value is kept.
 */
using System;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueOptionWithPixelPercentageAutoValidator : _BaseValidator<IValueOption>
    {
        public _ValueOptionWithPixelPercentageAutoValidator(bool strictMode = true) : base(strictMode) { }

        public override IValueOption validate(IValueOption value, string propName, object instance)
        {
            // Null is accepted and returned without a report.
            if (value == null)
            {
                return null;
            }

            switch (value.type)
            {
                case ValueOptionType.Percentage:
                    if (value.value < 0)
                    {
                        _processError(value, ErrorCode.UnexpectedValue);
                        return _ValueOptionExtension._percentageValueOption(0);
                    }
                    // For example, a percentage of 1.3 is reported and replaced by a percentage of
                    // 1.
                    if (value.value > 1)
                    {
                        _processError(value, ErrorCode.UnexpectedValue);
                        return _ValueOptionExtension._percentageValueOption(1);
                    }
                    return value;
                case ValueOptionType.Pixel:
                    return value;
                case ValueOptionType.Enum:
                    // A non-zero Enum is reported and replaced by a fresh Enum option of 0 built
                    // with this validator's strict mode.
                    if (value.value == 0)
                    {
                        return value;
                    }
                    _processError(value, ErrorCode.UnexpectedValue);
                    return new _ValueOption(null, _strictMode) { type = ValueOptionType.Enum, value = 0 };
                default:
                    _processError(value, ErrorCode.UnexpectedValue);
                    return (IValueOption)_NativeExtension.getPropertyValue(instance, propName);
            }
        }
    }
}
