/*
 * Accepts only non-negative pixel sizes. A negative pixel is reported and turned into pixel 0, and
 * null passes through.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueOptionWithPixelValidator : _BaseValidator<IValueOption>
    {
        public _ValueOptionWithPixelValidator(bool strictMode = true) : base(strictMode)
        {
        }

        public override IValueOption validate(IValueOption value, string propName, object instance)
        {
            if (value == null)
            {
                return null;
            }

            // A non-pixel value is not reported. The property's current value on instance, looked
            // up by propName, is returned in its place.
            if (value.type != ValueOptionType.Pixel)
            {
                return (IValueOption)_NativeExtension.getPropertyValue(instance, propName);
            }

            if (value.value >= 0)
            {
                return value;
            }

            this._processError(value, ErrorCode.UnexpectedValue);
            return _ValueOptionExtension._pixelValueOption(0);
        }
    }
}
