/*
 * Normalizes a font weight string. A trailing number marker is stripped first. A number that
 * matches a FontWeight member becomes that member's name, and any other number must lie between 1
 * and 1000. Non-numeric text must name a FontWeight member.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FontWeightValidator : _BaseValidator<string>
	{
		private const int _POSSIBLE_MIN_VALUE = 1;

		private const int _POSSIBLE_MAX_VALUE = 1000;

		public _FontWeightValidator(bool strictMode) : base(strictMode)
		{
		}

		public override string validate(string value, string propName, object instance)
		{
			switch (value)
			{
				case null:
					return null;
			}
			bool hasNumberFlag = false;
			// A _NumberFlag_ suffix marks a value that began as a number, so any error then
			// reports the parsed number instead of the text.
			RegExpArray numberFlag = value.match(new RegExp("_NumberFlag_$", ""));
			switch (numberFlag != null)
			{
				case true:
					value = value.substring(0, numberFlag.index);
					hasNumberFlag = true;
					break;
			}
			double numValue = parseFloat(value);
			switch (isNaN(numValue))
			{
				case true:
					// Non-numeric text is accepted only if it converts to a FontWeight member.
					switch (_AnyTypeExtension._toEnumValueOrNull(value, typeof(FontWeight)) != null)
					{
						case true:
							return value;
					}
					break;
				default:
					var enumValue = _AnyTypeExtension._toEnumValueOrNull(numValue, typeof(FontWeight));
					switch (enumValue != null)
					{
						case true:
							return _NativeExtension._enumValueToString(enumValue.Value, typeof(FontWeight));
					}
					switch (numValue >= _POSSIBLE_MIN_VALUE && numValue <= _POSSIBLE_MAX_VALUE)
					{
						case true:
							return value;
					}
					break;
			}
			switch (hasNumberFlag)
			{
				case true:
					// Outside strict mode the value, with any suffix removed, is returned
					// unchanged.
					this._processError<double>(numValue, ErrorCode.UnexpectedValue);
					break;
				default:
					this._processError<string>(value, ErrorCode.UnexpectedValue);
					break;
			}
			return value;
		}
	}
}
