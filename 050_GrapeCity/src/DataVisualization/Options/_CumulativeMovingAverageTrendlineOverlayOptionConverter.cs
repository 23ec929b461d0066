/*
 * Recognises and reads cumulative moving average trendline overlays from JSON. canConvert accepts
 * an element only when the base overlay check passes and its "type" property is a string equal to
 * "CumulativeMovingAverageTrendline". fromJson then fills a new option from a JSON object, returns
 * null for JSON null, and for any other value reports UnexpectedValue and returns null.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Options
{
public class _CumulativeMovingAverageTrendlineOverlayOptionConverter : _OverlayOptionConverter
{
public _CumulativeMovingAverageTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
{
}
public override bool canConvert(Type typeToConvert, JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings
)
{
	// Each failed step returns false. The comparison is case-sensitive, so a lower-case first
	// letter or a numeric "type" is rejected.
	JsonElement type = default;if(base.canConvert(typeToConvert, json, settings))
	{
		if(_JsonElementUtility._hasProperty(json, "type"))
		{
			type = _JsonElementUtility._getProperty(json, "type");
			if(_JsonElementUtility._isString(type))
			{
				if(_JsonElementUtility._getAsString(type) == "CumulativeMovingAverageTrendline")
				{
					return true;
				}
				else {
					return false;
				}
			}
			else {
				return false;
			}
		}
		else {
			return false;
		}
	}
	else {
		return false;
	}
}
public override IOverlayOption fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings
)
{
	if(_JsonElementUtility._isObject(json))
	{
		return OptionSerializer.deserialize<_CumulativeMovingAverageTrendlineOverlayOption>(new _CumulativeMovingAverageTrendlineOverlayOption(null, false), json, settings);
	}
	else if(_JsonElementUtility._isNull(json))
	{
		return null;
	}
	else
	{
		// The error is reported first, and the method still returns null, so the caller gets no
		// overlay.
		_processError(json, ErrorCode.UnexpectedValue);
		return null;
	}
}
}
}
