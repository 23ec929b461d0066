/*
 * Checks that an optional number lies in the closed range 0 to 1 and reports UnitIntervalExpected
 * when it does not.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _UnitIntervalValidator : _BaseValidator<double?>
    {
        public _UnitIntervalValidator(bool strictMode) : base(strictMode)
        {
        }

        public override double? validate(double? value, string propName, object instance)
        {
            if (value == null)
            {
                return null;
            }

            // NaN, -0.1 and 1.5 fail, while 0 and 1 pass. The value is returned unchanged even
            // after an error is reported.
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value) || !(value >= 0) || !(value <= 1))
            {
                this._processError(value, ErrorCode.UnitIntervalExpected);
            }

            return value;
        }
    }
}
