/*
 * Reads a JSON value as a string, giving null for JSON null.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _StringConverter : JsonConverter<string>
	{
		public _StringConverter(bool strictMode) : base(strictMode) { }
		public override string fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isString(json))
			{
				return _JsonElementUtility._getAsString(json);
			}
			else if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			else
			{
				// Numbers, booleans, objects and arrays are not coerced to text. They report
				// UnexpectedValue and return null, the same result as JSON null.
				_processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
				return null;
			}
		}
	}
}
