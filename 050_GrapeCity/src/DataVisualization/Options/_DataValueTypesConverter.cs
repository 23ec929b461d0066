/*
 * Reads a list of DataValueType values and hands each element to a new _DataValueTypeConverter
 * that uses the same strict mode.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Options
{
public class _DataValueTypesConverter : JsonConverter<List<DataValueType>>
{
public _DataValueTypesConverter(bool strictMode) : base(strictMode)
{
}
public override List<DataValueType> fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings option
)
{
	if(_JsonElementUtility._isNull(json))
	{
		// JSON null becomes a one-item list holding null, not an empty list.
		return new List<DataValueType>() {null};
	}

	// All non-null input goes through _ArrayConverter._toArrayOption.
	return _ArrayConverter._toArrayOption<DataValueType>(json, option, null, (element, elementSettings) => {
		return new _DataValueTypeConverter(_strictMode).fromJson(element, elementSettings);
	}, false);
}
}
}
