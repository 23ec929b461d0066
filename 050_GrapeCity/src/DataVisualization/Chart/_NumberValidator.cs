/*
 * Checks an optional number for NaN, integer form and optional bounds, then returns it, clamped to
 * the bounds when auto-correction is on. A null value passes through untouched.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _NumberValidator : _BaseValidator<double?>
	{
		private double? _min;
		private double? _max;
		private bool _autoCorrect;
		private bool _isInteger;

		public _NumberValidator(bool strictMode, double? min = null, double? max = null, bool autoCorrect = false, bool isInteger = false) : base(strictMode)
		{
			_min = min;
			_max = max;
			_autoCorrect = autoCorrect;
			_isInteger = isInteger;
		}

		public override double? validate(double? value, string propName, object instance)
		{
			if (value == null)
			{
				return null;
			}

			// A NaN value is reported and turned into null rather than passed on.
			if (TypeScript.Functions.isNaN(value))
			{
				_processError(value, ErrorCode.LegalNumberValueRequired, value);
				return null;
			}

			// A non-integer value is only reported. It is not rounded, and the checks below still
			// run on it.
			if (_isInteger && !_Utility._isInteger(value.Value))
			{
				_processError(value, ErrorCode.IntegerValueRequired);
			}

			if (_min != null)
			{
				if (value < _min)
				{
					// With auto-correction, min 0 and max 100, a value of -5 becomes 0 and 150
					// becomes 100. Without it, the error is reported and the original value flows
					// on to the return.
					if (_autoCorrect)
					{
						value = _min;
					}
					else
					{
						_processError(value, ErrorCode.GreaterThanOrEqualToNumberValueRequired, _min);
					}
				}
			}

			if (_max != null)
			{
				if (value > _max)
				{
					if (_autoCorrect)
					{
						value = _max;
					}
					else
					{
						_processError(value, ErrorCode.LowerThanOrEqualToNumberValueRequired, _max);
					}
				}
			}

			return value;
		}
	}
}
