/*
 * Validates a logarithm base and reports UnexpectedLogBaseValue when it is null, NaN, zero or
 * negative, or exactly 1. The original value is returned in every case, and the error is raised
 * with null rather than with the offending value.
 */
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LogBaseValidator : _BaseValidator<double?>
    {
        public _LogBaseValidator(bool strictMode) : base(strictMode)
        {
        }
        public override double? validate(double? value, string propName, object instance)
        {
            if (value == null)
            {
                this._processError<double?>(null, ErrorCode.UnexpectedLogBaseValue);
                return value;
            }
            if (isNaN(value))
            {
                this._processError<double?>(null, ErrorCode.UnexpectedLogBaseValue);
                return value;
            }
            if (value <= 0)
            {
                this._processError<double?>(null, ErrorCode.UnexpectedLogBaseValue);
                return value;
            }
            // A base of 1 is rejected because every power of 1 equals 1, so a logarithm in that
            // base is undefined. A base such as 0.5 passes.
            if (value == 1)
            {
                this._processError<double?>(null, ErrorCode.UnexpectedLogBaseValue);
                return value;
            }
            return value;
        }
    }
}
