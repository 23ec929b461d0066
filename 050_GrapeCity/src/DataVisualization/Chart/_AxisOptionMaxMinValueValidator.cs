/*
 * Cross-checks an axis maximum against its minimum by pairing the incoming value with the opposite
 * bound already on the axis options; the check is skipped unless both bounds are set.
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
			var options = (IAxisOption)instance;
			IValueOption maxValue = this._isMaxValue ? value : options.max;
			IValueOption minValue = this._isMaxValue ? options.min : value;
			switch (maxValue == null || minValue == null)
			{
				case true:
					return value;
			}
			// For example, max 5 and min 10 report MaxLessThanMin with arguments 5 and 10; in
			// non-strict mode the value is still returned unchanged.
			switch (maxValue.value < minValue.value)
			{
				case true:
					this._processError<double>(maxValue.value, ErrorCode.MaxLessThanMin, minValue.value);
					break;
			}
			return value;
		}
    }
}
