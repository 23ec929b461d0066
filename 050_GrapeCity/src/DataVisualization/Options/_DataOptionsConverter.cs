/*
 * Reads the chart's data options into a list, and callers always get a List, never null. A single
 * object becomes a one-item list, and an array yields one _DataOption for each object element.
 * JSON null yields an empty list; any other value also yields an empty list, after an
 * UnexpectedValue error.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Options
{
public class _DataOptionsConverter : JsonConverter<List<IDataOption>>
{
public _DataOptionsConverter(bool strictMode) : base(strictMode)
{
}
public override List<IDataOption> fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings
)
{
	List<IDataOption> newOption;JsonElement data;IDataOption dData;

	if(_JsonElementUtility._isObject(json))
	{
		return new List<IDataOption>() {OptionSerializer.deserialize<_DataOption>(new _DataOption(null, false), json, settings)};
	}
	else if(_JsonElementUtility._isNull(json))
	{
		return new List<IDataOption>();
	}
	else if(_JsonElementUtility._isArray(json))
	{
		newOption = new List<IDataOption>();
		foreach(var data_ in _JsonElementUtility._getAsArray(json)){
			data = data_;
			if(_JsonElementUtility._isObject(data))
			{
				dData = OptionSerializer.deserialize<_DataOption>(new _DataOption(null, false), data, settings);
				newOption.push(dData);
			}
			else {
				// A non-object element is reported and skipped, so [{..}, 5, {..}] gives two
				// options, not three.
				_processError(data, ErrorCode.UnexpectedValue);
			}
		}

		return newOption;
	}
	else
	{
		_processError(json, ErrorCode.UnexpectedValue);
		return new List<IDataOption>();
	}
}
}
}
