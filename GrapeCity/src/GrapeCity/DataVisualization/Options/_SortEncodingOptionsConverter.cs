/*
 * Converts a JSON list of sort encodings by passing each element, with its item settings, to a new
 * _SortEncodingOptionConverter that has this converter's strict mode, and collects the results
 * through _ArrayConverter._toArrayOption.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
	public class _SortEncodingOptionsConverter : _BaseOptionConverter<List<ISortEncodingOption>>
	{
		public _SortEncodingOptionsConverter(bool strictMode) : base(strictMode) { }
		public override List<ISortEncodingOption> fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings option)
		{
			return _ArrayConverter._toArrayOption<ISortEncodingOption>(json, option, new List<ISortEncodingOption>(), (item, itemSettings) =>
				new _SortEncodingOptionConverter(_strictMode).fromJson(item, itemSettings), true);
		}
	}
}
