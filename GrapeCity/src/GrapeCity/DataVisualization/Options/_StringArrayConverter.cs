/*
 * Reads a JSON value as a list of strings. Null yields null. Otherwise
 * _ArrayConverter._toArrayOption builds the list, with each item read by a _StringConverter that
 * shares this converter's strict mode.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _StringArrayConverter : JsonConverter<List<string>>
	{
		public _StringArrayConverter(bool strictMode):base(strictMode) {}
		public override List<string> fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			return _ArrayConverter._toArrayOption<string>(json, settings, new List<string>(), (item, itemSettings) =>
				new _StringConverter(_strictMode).fromJson(item, itemSettings), false);
		}
	}
}
