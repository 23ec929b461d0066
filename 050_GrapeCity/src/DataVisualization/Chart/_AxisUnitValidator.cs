/*
 * Requires an axis unit, when present, to be a positive number; null means unset and passes.
 */
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisUnitValidator : _BaseValidator<double?>
	{
		public _AxisUnitValidator(bool strictMode) : base(strictMode)
		{
		}

		public override double? validate(double? value, string propName, object instance)
		{
			switch (value)
			{
				case null:
					return value;
			}
			// Zero, negatives and NaN are reported but returned unchanged outside strict mode.
			switch (isNaN(value) || value <= 0)
			{
				case true:
					this._processError<double?>(value, ErrorCode.PositiveNumberExpected);
					break;
			}
			return value;
		}
	}
}
