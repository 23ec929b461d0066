/*
 * Recognizes and reads a Fourier trendline overlay. canConvert accepts an element only after the
 * base overlay check passes and its type property is the string FourierTrendline. fromJson then
 * deserializes that object into a fresh option.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _FourierTrendlineOverlayOptionConverter: _OverlayOptionConverter {
		public _FourierTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode) 
		{
		}
		public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
		{
			if (!base.canConvert(typeToConvert, json, settings))
				return false;
			// A missing or non-string type returns false rather than reporting an error.
			if (!_JsonElementUtility._hasProperty(json, "type"))
				return false;
			JsonElement type = _JsonElementUtility._getProperty(json,"type");
			if (!_JsonElementUtility._isString(type))
				return false;
			return _JsonElementUtility._getAsString(type) == "FourierTrendline";
		}
		public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
				return null;
			if (_JsonElementUtility._isObject(json))
				return OptionSerializer.deserialize<_FourierTrendlineOverlayOption>(new _FourierTrendlineOverlayOption(null), json, settings);
			// Input that is neither null nor an object is reported and yields no overlay.
			_processError(json, ErrorCode.UnexpectedValue);
			return null;
		}
	}
}
