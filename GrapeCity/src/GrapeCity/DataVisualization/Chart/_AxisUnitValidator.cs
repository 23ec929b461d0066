/*
 * Accepts a missing axis unit or a strictly positive one; zero or a negative unit is reported as
 * PositiveNumberExpected, which throws in strict mode and otherwise returns the value as given.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisUnitValidator : _BaseValidator<double?>
    {
        public _AxisUnitValidator(bool strictMode) : base(strictMode) { }
        public override double? validate(double? value, string propName, object instance)
        {
            switch (true)
            {
                case bool _ when !value.HasValue:
                    return null;
                case bool _ when value > 0:
                    return value;
            }
            _processError(value, ErrorCode.PositiveNumberExpected);
            return value;
        }
    }
}
