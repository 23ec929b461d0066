/*
 * Checks a nullable number against the validator's settings and returns the value to store. Null
 * passes through untouched and NaN is reported and turned into null; the integer check, the
 * minimum and the maximum are then applied in that order to the same value. With auto-correct on,
 * an out-of-range value is clamped to the bound rather than reported.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberValidator : _BaseValidator<double?>
    {
        public _NumberValidator(bool strictMode, double? min = null, double? max = null, bool autoCorrect = false, bool isInteger = false)
            : base(strictMode)
        {
            _min = min;
            _max = max;
            _autoCorrect = autoCorrect;
            _isInteger = isInteger;
        }
        double? _min = null;
        double? _max = null;
        bool _autoCorrect = false;
        bool _isInteger = false;
        public override double? validate(double? value, string propName, object instance)
        {
            if (value == null)
                return null;

            //legality check:
            if (TypeScript.Functions.isNaN(value))
            {
                _processError(value, ErrorCode.LegalNumberValueRequired, value);
                return null;
            }

            // A non-integer is only reported here; execution continues, so the same value still
            // goes through the range checks below.
            if (_isInteger && !_Utility._isInteger(value.Value))
            {
                _processError(value, ErrorCode.IntegerValueRequired);
            }

            //check max and min
            if (_min != null && value < _min)
            {
                if (!_autoCorrect)
                {
                    _processError(value, ErrorCode.GreaterThanOrEqualToNumberValueRequired, _min);
                }
                else
                {
                    // Clamping example: with min 0 and auto-correct on, -3 becomes 0 and then also
                    // faces the max check.
                    value = _min;
                }
            }

            if (_max != null && value > _max)
            {
                // Without auto-correct the error names the bound, and if the error call returns,
                // the out-of-range value itself reaches the final return.
                if (!_autoCorrect)
                {
                    _processError(value, ErrorCode.LowerThanOrEqualToNumberValueRequired, _max);
                }
                else
                {
                    value = _max;
                }
            }

            return value;
        }
    }
}
