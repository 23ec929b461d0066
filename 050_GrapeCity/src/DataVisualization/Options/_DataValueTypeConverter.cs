/*
 * Maps one JSON scalar to a DataValueType by calling the _toDataValueType overload that matches
 * its kind: string, number (read as double), boolean or date. JSON null gives null, and any other
 * value, such as an object or array, is reported as UnexpectedValue and also gives null.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Options
{
public class _DataValueTypeConverter : JsonConverter<DataValueType>
{
public _DataValueTypeConverter(bool strictMode) : base(strictMode)
{
}
public override DataValueType fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings
)
{
	if(_JsonElementUtility._isString(json))
	{
		return _DataValueTypeExtension._toDataValueType(_JsonElementUtility._getAsString(json));
	}
	else if(_JsonElementUtility._isNumber(json))
	{
		return _DataValueTypeExtension._toDataValueType(_JsonElementUtility._getAsDouble(json));
	}
	else if(_JsonElementUtility._isBoolean(json))
	{
		return _DataValueTypeExtension._toDataValueType(_JsonElementUtility._getAsBoolean(json));
	}
	else if(_JsonElementUtility._isDate(json))
	{
		// The string test runs first, so a string element takes the string branch even if _isDate
		// would also accept it.
		return _DataValueTypeExtension._toDataValueType(_JsonElementUtility._getAsDate(json));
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
