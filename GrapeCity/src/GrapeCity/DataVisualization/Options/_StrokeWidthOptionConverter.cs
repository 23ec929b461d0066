/*
 * Turns a stroke-width JSON value into an IStrokeWidthOption with top, bottom, left and right
 * widths. A string is parsed as margin shorthand by _MarginOptionConverter._parse, and its sides
 * are copied. A number sets all four sides. An object goes to OptionSerializer.deserialize, and
 * null yields null.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _StrokeWidthOptionConverter : _BaseOptionConverter<IStrokeWidthOption>
	{
		public _StrokeWidthOptionConverter(bool strictMode) : base(strictMode) { }
		public override IStrokeWidthOption fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
		{
			JsonElement? valueValue = null;
			double d = 0;
			IMarginOption m;
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			if (_JsonElementUtility._isString(json))
			{
				m = _MarginOptionConverter._parse(_JsonElementUtility._getAsString(json), settings);
				if (m != null)
				{
					return new _StrokeWidthOption(valueValue, settings.strictMode == null ? false : settings.strictMode.Value)
					{
						left = m.left,
						right = m.right,
						top = m.top,
						bottom = m.bottom
					};
				}
			}
			// A string that _parse rejects falls through to here. It is neither a number nor an
			// object, so it ends in the UnexpectedValue error.
			if (_JsonElementUtility._isNumber(json))
			{
				d = _JsonElementUtility._getAsDouble(json);
			}
			else if (_JsonElementUtility._isObject(json))
			{
				return OptionSerializer.deserialize<_StrokeWidthOption>(new _StrokeWidthOption(valueValue, false), json, settings);
			}
			else
			{
				_processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
				return null;
			}
			// A number such as 2 gives top, bottom, left and right all equal to 2.
			return new _StrokeWidthOption(valueValue, settings.strictMode == null ? false : settings.strictMode.Value)
			{
				top = d,
				bottom = d,
				left = d,
				right = d
			};
		}
	}
}
