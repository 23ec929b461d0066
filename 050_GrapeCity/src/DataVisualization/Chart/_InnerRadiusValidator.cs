/*
 * Accepts an inner radius in the inclusive range 0 to 1. For example, 0.5 is returned as is, while
 * null, NaN or 1.2 is reported as UnexpectedValue and replaced by null.
 */
using GrapeCity.DataVisualization.TypeScript;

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
            }
            else if (Functions.isNaN(value))
            {
            }
            else if (0 <= value && value <= 1)
            {
                return value;
            }

            _processError(value, ErrorCode.UnexpectedValue);
            return null;            
        }
    }


}
