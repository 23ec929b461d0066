/*
 * Accepts a CSS-style font size, either a size keyword or a number with an optional unit; null
 * passes as unset.
 */
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FontSizeValidator : _BaseValidator<string>
	{
		public _FontSizeValidator(bool strictMode) : base(strictMode)
		{
		}

		public override string validate(string value, string propName, object instance)
		{
			switch (value)
			{
				case null:
					return null;
			}
			// The pattern is unanchored, so a match anywhere in the string, such as any single
			// digit, is enough to accept it.
			switch (value.match(new RegExp(@"xx-small|x-small|small|medium|large|x-large|xx-large|[\d.]+px|[\d.]+pt|[\d.]+pc|[\d.]+in|[\d.]+cm|[\d.]+mm|[\d.]+%|[\d.]+em|[\d.]+ex|[\d.]+ch|[\d.]+rem|[\d.]+q|[\d.]+", "")) != null)
			{
				case true:
					return value;
			}
			this._processError<string>(value, ErrorCode.UnexpectedValue);
			return value;
		}
	}
}
