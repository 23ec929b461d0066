/*
 * Validates a nullable inner radius and accepts only numbers in the closed range 0 to 1. A null,
 * NaN or out-of-range input is reported through _processError with UnexpectedValue and replaced
 * with null.
 */
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _InnerRadiusValidator : _BaseValidator<double?>
    {
        public _InnerRadiusValidator(bool strictMode) : base(strictMode)
        {
        }
        public override double? validate(double? value, string propName, object instance)
        {
            if (value == null)
            {
                this._processError(value, ErrorCode.UnexpectedValue);
                return null;
            }
            if (isNaN(value))
            {
                this._processError(value, ErrorCode.UnexpectedValue);
                return null;
            }
            // Both bounds are inclusive, so 0 and 1 pass. A value of 1.2 passes this check but
            // fails the next one and yields null.
            if (!(0 <= value))
            {
                this._processError(value, ErrorCode.UnexpectedValue);
                return null;
            }
            if (!(value <= 1))
            {
                this._processError(value, ErrorCode.UnexpectedValue);
                return null;
            }
            return value;
        }
    }
}
