/*
 * Cleans a list of color strings. Each entry is trimmed, and null or blank entries are skipped.
 * The literal "none" is kept, strings that _ColorUtility._toStringColor accepts are kept, and any
 * others are reported and left out. Null input yields an empty list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PaletteValidator : _BaseValidator<List<string>>
	{
		public _PaletteValidator(bool strictMode = true) : base(strictMode)
		{
		}

		public override List<string> validate(List<string> palette, string propName, object instance)
		{
			if (palette == null)
			{
				return new List<string>();
			}

			var validatedPalette = new List<string>();
			using (var e = palette.GetEnumerator())
			{
				while (true)
				{
					string color;
					if (e.MoveNext())
					{
						color = e.Current;
					}
					else
					{
						break;
					}

					// The trimmed form, not the original string, is what gets stored.
					var newColor = color == null ? null : color.trim();
					if (newColor == null || newColor == "")
					{
						continue;
					}

					if (newColor == "none")
					{
						validatedPalette.push("none");
					}
					else if (_ColorUtility._toStringColor(newColor, null) != null)
					{
						validatedPalette.push(newColor);
					}
					else
					{
						// An unrecognised color is reported and left out of the result.
						_processError(newColor, ErrorCode.UnexpectedNullValue);
					}
				}
			}

			return validatedPalette;
		}
	}
}
