/*
 * Accepts only non-negative pixel value options. Null passes untouched. A negative pixel is
 * reported and becomes pixel 0.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueOptionWithPixelValidator : _BaseValidator<IValueOption>
    {
        public _ValueOptionWithPixelValidator(bool strictMode = true) : base(strictMode) { }

        public override IValueOption validate(IValueOption value, string propName, object instance)
        {
            if (value == null)
            {
                return null;
            }

            // A non-pixel type is not reported. It silently falls back to the value instance
            // currently holds under propName.
            if (value.type != ValueOptionType.Pixel)
            {
                return (IValueOption)_NativeExtension.getPropertyValue(instance, propName);
            }

            if (value.value >= 0)
            {
                return value;
            }

            _processError(value, ErrorCode.UnexpectedValue);
            return _ValueOptionExtension._pixelValueOption(0);
        }
    }
}
