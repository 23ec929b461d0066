/*
 * Validates an optional integer against inclusive, optional bounds and falls back to a fixed
 * default. A null input yields the default silently. A value outside a bound is reported together
 * with that bound and also yields the default.
 */
namespace GrapeCity.DataVisualization.Chart
{

    public class _IntegerValidator : _BaseValidator<int?>
    {
        private readonly int _defaultValue;
        private readonly int? _min;
        private readonly int? _max;

        public _IntegerValidator(bool strictMode, int defaultValue, int? min = null, int? max = null)
            : base(strictMode)
        {
            _defaultValue = defaultValue;
            _min = min;
            _max = max;
        }

        public override int? validate(int? value, string propName, object instance)
        {
            if (value == null)
            {                
                return _defaultValue;
            }

            if (_min != null)
            {
                // The bounds are inclusive, so with _min 1 and _max 10 both 1 and 10 pass. A value
                // of 0 is reported with 1 and replaced by the default.
                if (value < _min)
                {
                    _processError(value, ErrorCode.LowerThanOrEqualToNumberValueRequired, _min);
                    return _defaultValue;
                }
            }

            if (_max != null)
            {
                if (value > _max)
                {
                    _processError(value, ErrorCode.GreaterThanOrEqualToNumberValueRequired, _max);
                    return _defaultValue;
                }
            }

            return value;
        }
    }

}
