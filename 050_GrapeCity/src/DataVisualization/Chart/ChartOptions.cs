/*
 * Checks two chart option values. _LogBaseValidator accepts only a positive base other than 1;
 * null, NaN, 0, negatives and 1 are reported with a null value and then returned unchanged.
 * _MergeLegendTypeValidator returns any non-null legend type and reports a null one before
 * returning it.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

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
            }
            else if (Functions.isNaN(value))
            {
            }
            else if (value == 0)
            {
            }
            else if (value > 0)
            {
                // A base of 1 is the one positive value that still falls through to the error
                // report.
                if (value != 1)
                {
                    return value;
                }
            }

            _processError(default(double?), ErrorCode.UnexpectedLogBaseValue);

            return value;
        }
    }

    public class _MergeLegendTypeValidator : _BaseValidator<LegendType?>
    {
        public _MergeLegendTypeValidator(bool strictMode) : base(strictMode) { }
        public override LegendType? validate(LegendType? value, string propName, object instance)
        {

            if (value != null)
            {
                return value;
            }
            _processError(value, ErrorCode.UnexpectedValue);
            return value;
        }
    }

}
