/*
 * Checks an intercept value and reports PositiveNumberExpected for NaN or zero. Every branch
 * returns the input unchanged, so the caller always gets the original value back.
 */
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _InterceptValidator : _BaseValidator<double?>
    {
        public _InterceptValidator(bool strictMode) : base(strictMode)
        {
        }
        public override double? validate(double? value, string propName, object instance)
        {
            // Null passes through with no error report.
            if (value == null)
                return null;
            if (isNaN(value))
            {
                this._processError(value, ErrorCode.PositiveNumberExpected);
                return value;
            }
            if (value == 0)
            {
                this._processError(value, ErrorCode.PositiveNumberExpected);
                return value;
            }
            return value;
        }
    }
}
