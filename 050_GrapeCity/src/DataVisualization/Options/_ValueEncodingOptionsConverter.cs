/*
 * Turns a JSON value-encoding setting into a list of value-encoding options, accepting null, a
 * single object or an array. Each element goes through _processsOption, which chooses the option
 * class from the JSON kind of the element's "field" property. Elements it cannot use are dropped
 * without being reported.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Layout;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
	public class _ValueEncodingOptionsConverter : _BaseOptionConverter<List<IValueEncodingOption> >
	{
		public _ValueEncodingOptionsConverter(bool strictMode) : base(strictMode) { }

		public override List<IValueEncodingOption> fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
				return new List<IValueEncodingOption>();

			// A single non-array value gives a list of at most one option, and an unusable value
			// gives an empty list.
			if (!_JsonElementUtility._isArray(json))
			{
				var option = _processsOption(json, settings);
				if (option == null)
					return new List<IValueEncodingOption>();
				return new List<IValueEncodingOption>() { option };
			}

			var __result = new List<IValueEncodingOption>();
			var __jsons = _JsonElementUtility._getAsArray(json);
			foreach (var item in __jsons)
			{
				var subResult = _processsOption(item, settings);

				// Null results are skipped, so array entries that are not usable objects vanish
				// from the output.
				if (subResult == null)
					continue;

				__result.push(subResult);
			}
			return __result;
		}
	
		private IValueEncodingOption _processsOption(JsonElement __json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(__json))
				return null;
			if (!_JsonElementUtility._isObject(__json))
				return null;
			if (!_JsonElementUtility._hasProperty(__json, "field"))
				return null;

			var fieldJson = _JsonElementUtility._getProperty(__json, "field");

			// A string field, as in {"field":"sales"}, maps to the fields option, which is dropped
			// if deserialization leaves its field null.
			if (_JsonElementUtility._isString(fieldJson))
			{
				var __fields = OptionSerializer.deserialize<_FieldsValueEncodingOption>(new _FieldsValueEncodingOption(), __json, settings);
				if (__fields.field == null)
					return null;
				return __fields;
			}

			// Field values of other kinds, such as numbers or arrays, are dropped here.
			if (!_JsonElementUtility._isObject(fieldJson))
				return null;

			// An object field is tried as a range option first. If that leaves field null, the
			// same JSON is deserialized again as a plain _ValueEncodingOption.
			var __range = OptionSerializer.deserialize<_RangeFieldValueEncodingOption>(new _RangeFieldValueEncodingOption(), __json, settings);
			if (__range.field != null)
				return __range;

			return OptionSerializer.deserialize<_ValueEncodingOption>(new _ValueEncodingOption(), __json, settings);
		}
	}
}
