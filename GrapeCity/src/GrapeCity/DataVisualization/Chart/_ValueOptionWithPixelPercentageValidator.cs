/*
 * Checks a value option that must be a pixel or a percentage. Percentages are clamped to optional
 * bounds given at construction, and negative pixels are reported and replaced by pixel 0. Every
 * other type is reported and swapped for the value instance currently holds under propName. Null
 * is returned without a report.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueOptionWithPixelPercentageValidator : _BaseValidator<IValueOption>
    {
        /// <summary>
        /// Lower bound for percentages. Null means no lower check.
        /// </summary>
        double? minPercentage;

        /// <summary>
        /// Upper bound for percentages. Null means no upper check.
        /// </summary>
        double? maxPercentage;

        public _ValueOptionWithPixelPercentageValidator(
            bool strictMode,
            double? minPercentage = null,
            double? maxPercentage = null) : base(strictMode)
        {
            this.minPercentage = minPercentage;
            this.maxPercentage = maxPercentage;
        }

        public override IValueOption validate(IValueOption value, string propName, object instance)
        {
            if (value == null)
            {
                return null;
            }

            switch (value.type)
            {
                case ValueOptionType.Percentage:
                    // With minPercentage 0.1, a percentage of 0.05 is reported and replaced by a
                    // percentage of 0.1. The lower bound is tested before the upper one.
                    if (minPercentage != null && value.value < minPercentage)
                    {
                        _processError(value, ErrorCode.UnexpectedValue);
                        return _ValueOptionExtension._percentageValueOption(minPercentage.Value);
                    }
                    if (maxPercentage != null && value.value > maxPercentage)
                    {
                        _processError(value, ErrorCode.UnexpectedValue);
                        return _ValueOptionExtension._percentageValueOption(maxPercentage.Value);
                    }
                    return value;
                case ValueOptionType.Pixel:
                    // Zero counts as a valid pixel size. Only values below 0 are replaced.
                    if (value.value >= 0)
                    {
                        return value;
                    }
                    _processError(value, ErrorCode.UnexpectedValue);
                    return _ValueOptionExtension._pixelValueOption(0);
                default:
                    _processError(value, ErrorCode.UnexpectedValue);
                    return (IValueOption)_NativeExtension.getPropertyValue(instance, propName);
            }
        }
    }
}
