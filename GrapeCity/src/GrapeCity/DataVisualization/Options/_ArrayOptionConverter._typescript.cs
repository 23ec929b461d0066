/*
 * Deserializes a JSON array into a list of options, or a single value when castAsArray is set.
 * Each element goes through a fresh _OptionConverter that shares this converter's strict mode and
 * option type, and elements that convert to null are dropped.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _ArrayOptionConverter : _BaseOptionConverter<List<IOption>>
	{
		private string optionType;
		private bool castAsArray;

		public _ArrayOptionConverter(bool strictMode, string optionType, bool castAsArray = true) : base(strictMode)
		{
			this.optionType = optionType;
			this.castAsArray = castAsArray;
		}

		public override List<IOption> fromJson(JsonElement json,JsonSerializerSettings settings)
		{
			List<JsonElement> jsons = null;
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			jsons = new List<JsonElement>();
			if (_JsonElementUtility._isArray(json))
			{
				jsons = _JsonElementUtility._getAsArray(json);
			}
			else
			{
				// Without castAsArray a non-array input yields an empty list, while a JSON null
				// yields null.
				if (castAsArray)
				{
					jsons = new List<JsonElement>() { json };
				}
			}
			var ret = new List<IOption>();
			var _settings = settings;
			foreach (var item in jsons)
			{
				var getValue = new _OptionConverter(_strictMode, optionType, false).fromJson(item, _settings);
				if (getValue != null)
				{
					ret.push(getValue);
				}
			}
			return ret;
		}
	}	
}
