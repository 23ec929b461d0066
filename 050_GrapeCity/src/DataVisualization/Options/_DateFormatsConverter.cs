/*
 * Reads the date formats setting, which accepts a string, a boolean, an array or null. A string
 * becomes a one-item list, and an array keeps only its non-blank string entries. JSON null gives
 * null; any other value is reported as UnexpectedValue and gives null.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Options
{
public class _DateFormatsConverter : JsonConverter<List<string>>
{
public _DateFormatsConverter(bool strictMode) : base(strictMode)
{
}
public override List<string> fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings
)
{
	List<string> newOption;if(_JsonElementUtility._isString(json))
	{
		return new List<string>() {(_JsonElementUtility._getAsString(json))};
	}
	else if(_JsonElementUtility._isBoolean(json))
	{
		// true and false give different results: true gives null, the same as JSON null, while
		// false gives an empty list.
		if(_JsonElementUtility._getAsBoolean(json))
		{
			return null;
		}
		else {
			return new List<string>();
		}
	}
	else if(_JsonElementUtility._isArray(json))
	{
		newOption = new List<string>();
		foreach(var item_ in _JsonElementUtility._getAsArray(json)){
			var item = item_;
			if(_JsonElementUtility._isString(item))
			{
				var format = _JsonElementUtility._getAsString(item);
				// Whitespace-only strings are dropped, but kept strings are stored untrimmed.
				// Non-string entries are skipped without an error, so ["d", " ", 3] yields ["d"].
				if(format.trim().Length > 0)
				{
					newOption.push(format);
				}
			}
		}

		return newOption;
	}
	else if(_JsonElementUtility._isNull(json))
	{
		return null;
	}
	else
	{
		_processError(json, ErrorCode.UnexpectedValue);
		return null;
	}
}
}
}
