/*
 * Normalizes a nullable node width: null yields the default 20, NaN is passed to _processError
 * with LegalNumberValueRequired and then also yields 20, and any other value is returned as a
 * non-negative number.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyNodeWidthValidator : _BaseValidator<double?>
    {
        public _SankeyNodeWidthValidator(bool strictMode) : base(strictMode)
        {
        }

        public override double? validate(double? value, string propName, object instance)
        {
            if (value == null)
            {
                return 20;
            }

            if (Functions.isNaN(value))
            {
                _processError(value, ErrorCode.LegalNumberValueRequired, value);
                return 20;
            }

            double val = value.Value;

            // Negative widths are flipped rather than rejected, so -15 becomes 15.
            if (val < 0)
            {
                val = Math.abs(val);
            }

            return val;
        }
    }
}
