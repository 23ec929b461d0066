/*
 * Accepts a nullable number only in the closed range 0 to 1. Null returns at once. NaN and values
 * such as -0.2 or 1.5 go to _processError with UnitIntervalExpected and come back unchanged, not
 * clamped.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _UnitIntervalValidator : _BaseValidator<double?>
    {
        public _UnitIntervalValidator(bool strictMode) : base(strictMode) { }

        public override double? validate(double? value, string propName, object instance)
        {
            if (value == null)
            {
                return null;
            }

            if (!Functions.isNaN(value) && value >= 0 && value <= 1)
            {
                return value;
            }

            _processError(value, ErrorCode.UnitIntervalExpected);
            return value;
        }
    }
}
