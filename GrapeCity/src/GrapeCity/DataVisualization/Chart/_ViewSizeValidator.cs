/*
 * Accepts a nullable number in the half-open range above 0 up to 1, so 0 itself fails. Failures
 * are reported as UnexpectedValue and returned unchanged. Null passes untouched.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ViewSizeValidator : _BaseValidator<double?>
    {
        public _ViewSizeValidator(bool strictMode) : base(strictMode) { }

        public override double? validate(double? value, string propName, object instance)
        {
            if (value == null)
            {
                return null;
            }

            if (!Functions.isNaN(value) && value > 0 && value <= 1)
            {
                return value;
            }

            _processError(value, ErrorCode.UnexpectedValue);
            return value;
        }
    }
}
