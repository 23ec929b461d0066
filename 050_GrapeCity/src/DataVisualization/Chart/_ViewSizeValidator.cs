/*
 * Checks that an optional view size is greater than 0 and at most 1, and reports UnexpectedValue
 * when it is not.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ViewSizeValidator : _BaseValidator<double?>
    {
        public _ViewSizeValidator(bool strictMode) : base(strictMode)
        {
        }

        public override double? validate(double? value, string propName, object instance)
        {
            if (value == null)
            {
                return null;
            }

            // 0 and NaN fail, while 0.5 and 1 pass. The value comes back unchanged either way.
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value) || !(value > 0) || !(value <= 1))
            {
                this._processError(value, ErrorCode.UnexpectedValue);
            }

            return value;
        }
    }
}
