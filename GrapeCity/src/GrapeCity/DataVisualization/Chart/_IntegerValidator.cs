/*
 * Validates a nullable integer against optional inclusive bounds set at construction. The
 * configured default replaces the value when it is null or out of range. A missing value falls
 * back silently, while a bound violation is reported along with the bound it crossed.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _IntegerValidator : _BaseValidator<int?>
    {
        private readonly int defaultValue;
        private readonly int? min;
        private readonly int? max;
        public _IntegerValidator(bool strictMode, int defaultValue, int? min = null, int? max = null) : base(strictMode)
        {
            this.defaultValue = defaultValue;
            this.max = max;
            this.min = min;
        }
        public override int? validate(int? value, string propName, object instance)
        {
            // Null gets the default without any error report.
            if (value == null)
            {
                return this.defaultValue;
            }
            // With min 1 and max 10, a value of 0 reports min and returns the default, while 10
            // passes because the bounds are inclusive.
            if (this.min != null && value < this.min)
            {
                this._processError(value, ErrorCode.LowerThanOrEqualToNumberValueRequired, this.min);
                return this.defaultValue;
            }
            if (this.max != null && value > this.max)
            {
                this._processError(value, ErrorCode.GreaterThanOrEqualToNumberValueRequired, this.max);
                return this.defaultValue;
            }
            return value;
        }
    }
}
