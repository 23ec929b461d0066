/*
 * Accepts an intercept that is any number other than zero, negatives included, and passes null
 * through. NaN and 0 are reported as PositiveNumberExpected, yet the original value is still
 * returned.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    
    public class _InterceptValidator : _BaseValidator<double?>
    {
        public _InterceptValidator(bool strictMode) : base(strictMode) { }
        public override double? validate(double? value, string propName, object instance)
        {
            if (value == null) return null;
            if (Functions.isNaN(value))
            {
            }
            else if (value == 0)
            {
            }
            else
            {
                return value;
            }
            _processError(value, ErrorCode.PositiveNumberExpected);
            return value;
        }
    }

}
