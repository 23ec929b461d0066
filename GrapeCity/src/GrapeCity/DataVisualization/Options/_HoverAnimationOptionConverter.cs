/*
 * Reads the hover animation option from JSON: true gives a default option, false or null give
 * none, an object is deserialized, and any other kind is reported as unexpected.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _HoverAnimationOptionConverter: _BaseOptionConverter<IHoverAnimationOption> {
		public _HoverAnimationOptionConverter(bool strictMode) : base(strictMode) 
		{
		}
		public override IHoverAnimationOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
				return null;
			if (_JsonElementUtility._isBoolean(json))
				return _JsonElementUtility._getAsBoolean(json) ? new _HoverAnimationOption(null, settings.strictMode == true) : null;
			if (_JsonElementUtility._isObject(json))
				return OptionSerializer.deserialize<_HoverAnimationOption>(new _HoverAnimationOption(null), json, settings);
			_processError(json, ErrorCode.UnexpectedValue);
			return null;
		}
	}
}
