/*
 * Validates a pixel or percentage size against optional percentage bounds set at construction. An
 * out-of-range percentage is replaced by the nearest bound, and a negative pixel by pixel 0. A
 * value of any other type is replaced by the property's current value read from the owning
 * instance, and null passes through.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueOptionWithPixelPercentageValidator : _BaseValidator<IValueOption>
    {
        /// <summary>
        /// Either bound may be null, which turns off the check on that side.
        /// </summary>
        private readonly double? _minPercentage;
        private readonly double? _maxPercentage;

        public _ValueOptionWithPixelPercentageValidator(bool strictMode, double? minPercentage = null, double? maxPercentage = null) : base(strictMode)
        {
            this._minPercentage = minPercentage;
            this._maxPercentage = maxPercentage;
        }
        public override IValueOption validate(IValueOption value, string propName, object instance)
        {
            if (value == null)
            {
                return null;
            }

            if (value.type == ValueOptionType.Percentage)
            {
                // The lower bound is tested first. With bounds 0.1 and 0.9, a percentage of 0.05
                // is reported and returned as percentage 0.1, while 0.95 becomes 0.9.
                if (this._minPercentage != null && value.value < this._minPercentage)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    return _ValueOptionExtension._percentageValueOption((double)this._minPercentage);
                }

                if (this._maxPercentage != null && value.value > this._maxPercentage)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    return _ValueOptionExtension._percentageValueOption((double)this._maxPercentage);
                }

                return value;
            }

            if (value.type == ValueOptionType.Pixel)
            {
                // Zero counts as a valid pixel size, so only strictly negative pixels are
                // replaced.
                if (value.value >= 0)
                {
                    return value;
                }

                this._processError(value, ErrorCode.UnexpectedValue);
                return _ValueOptionExtension._pixelValueOption(0);
            }

            this._processError(value, ErrorCode.UnexpectedValue);
            return (IValueOption)_NativeExtension.getPropertyValue(instance, propName);
        }
    }
}
