/*
 * Base for option converters that decides whether a JSON value is one the converter should take
 * rather than an option object.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using static GrapeCity.DataVisualization.Chart._JsonElementUtility;


namespace GrapeCity.DataVisualization.Options;

public abstract class _BaseOptionConverter<T> : JsonConverter<T>
{
	public _BaseOptionConverter(bool strictMode) : base(strictMode)
		{
		}

		public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
		{
			var element = json;
			// For an array, the first non-null item is tested in its place; if there is none, the
			// array itself is tested.
			if (_isArray(json))
			{
				foreach (var item in _getAsArray(json))
				{
					if (!_isNull(item))
					{
						element = item;
						break;
					}
				}
			}

			if (_isNull(element))
			{
				return true;
			}

			return !OptionSerializer._isOptionObject(element);
		}



}
