/*
 * Validates an animation scale option: pixel values pass unchanged, and percentages pass only when
 * non-negative.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _AnimationScaleValidator : _BaseValidator<IValueOption>
	{
		public _AnimationScaleValidator(bool strictMode = true) : base(strictMode)
		{
		}

		public override IValueOption validate(IValueOption value, string propName, object instance)
		{
			switch (value == null)
			{
				case true:
					return null;
			}
			switch (value.type)
			{
				case ValueOptionType.Percentage:
					// The negated comparison also rejects NaN; non-strict mode substitutes a
					// percentage option built from 1.
					switch (!(value.value >= 0))
					{
						case true:
							this._processError<IValueOption>(value, ErrorCode.UnexpectedValue);
							return _ValueOptionExtension._percentageValueOption(1);
					}
					return value;
				case ValueOptionType.Pixel:
					return value;
			}
			// Other option types are reported, and non-strict mode keeps the property's current
			// value, read from the instance by name.
			this._processError<IValueOption>(value, ErrorCode.UnexpectedValue);
			return (IValueOption)instance.getPropertyValue(propName);
		}
	}
}
