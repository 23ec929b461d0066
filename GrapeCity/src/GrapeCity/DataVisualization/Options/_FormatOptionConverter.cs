/*
 * Reads a format option from JSON, accepting null, a plain string or an object, and reporting any
 * other kind of element as an unexpected value.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _FormatOptionConverter: _BaseOptionConverter<IFormatOption> {
		public _FormatOptionConverter(bool strictMode) : base(strictMode) 
		{
		}
		public override IFormatOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
				return null;
			// A bare string is shorthand that becomes the option's value, and only this path
			// passes the strict flag from settings to the new option.
			if (_JsonElementUtility._isString(json))
				return new _FormatOption(null, settings.strictMode == true)
				{
					value = _JsonElementUtility._getAsString(json),
				};
			if (_JsonElementUtility._isObject(json))
				return OptionSerializer.deserialize<_FormatOption>(new _FormatOption(null), json, settings);
			_processError(json, ErrorCode.UnexpectedValue);
			return null;
		}
	}
}
