/*
 * Checks that an axis option's max is not below its min while one of the two is being set. The
 * flag decides whether the validated value fills the max or the min slot. The other bound is read
 * from the axis option passed as instance. The value is returned unchanged in every case, so only
 * strict mode stops an invalid pair.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisOptionMaxMinValueValidator : _BaseValidator<IValueOption>
    {
        private bool _isMaxValue;

        public _AxisOptionMaxMinValueValidator(bool strictMode, bool isMaxValue = true) : base(strictMode)
        {
            this._isMaxValue = isMaxValue;
        }

        public override IValueOption validate(IValueOption value, string propName, object instance)
        {
            IAxisOption option = (IAxisOption)instance;
            IValueOption minValue, maxValue;

            switch (this._isMaxValue)
            {
                case true:
                    maxValue = value;
                    minValue = option.min;
                    break;
                default:
                    maxValue = option.max;
                    minValue = value;
                    break;
            }
            
            switch (true)
            {
                // If either bound is missing there is nothing to compare, so setting max 10 with
                // no min passes.
                case bool _ when maxValue == null || minValue == null:
                    break;
                case bool _ when maxValue.value < minValue.value:
                    // The offending max is reported first and the min second, e.g. max 5 against
                    // min 8.
                    _processError(maxValue.value, ErrorCode.MaxLessThanMin, minValue.value);
                    break;
            }

            return value;
        }
    }
}
