/*
 * Turns a JSON value into a typed list of strings, numbers, booleans or option dictionaries,
 * chosen by the item type given at construction. fromJson first normalizes the input into a list
 * of elements. It then hands that list to one filter per item type, which drops or rejects
 * elements of the wrong kind. The static _toArrayOption does the same normalization for any
 * element type through a caller-supplied callback. It falls back to a default when nothing usable
 * remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _ArrayConverter : JsonConverter<object>
	{
		private string itemType;
		private bool castAsArray;
		/// <summary>
		/// When true, elements of the wrong JSON kind are dropped; when false, the first such
		/// element throws an OptionError.
		/// </summary>
		private bool skipNotMathedItem;
		public _ArrayConverter(bool strictMode, string itemType, bool castAsArray = true, bool skipNotMathedItem = true) : base(strictMode)
		{
			this.itemType = itemType;
			this.castAsArray = castAsArray;
			this.skipNotMathedItem = skipNotMathedItem;
		}

		public override object fromJson(JsonElement json,JsonSerializerSettings settings)
		{
			List<JsonElement> jsons = null;
			#region
			// A JSON null gives null, not an empty list.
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
				// With castAsArray off, a non-array value leaves jsons empty, so the result is an
				// empty list rather than null.
				if (castAsArray)
				{
					jsons = new List<JsonElement>() { json };
				}
			}
			// Example: itemType "number" and [1, "a", 2] give [1, 2] when skipping, or throw
			// NumberRequired at "a" otherwise.
			if (itemType == "string")
			{
				return fromJsonStrings(jsons, skipNotMathedItem);
			}

			if (itemType == "number")
			{
				return fromJsonNumbers(jsons, skipNotMathedItem);
			}

			if (itemType == "boolean")
			{
				return fromJsonBools(jsons, skipNotMathedItem);
			}
			if (itemType == "object")
			{
				return toOptionArray(jsons);
			}

			// Any itemType other than the four names checked above ends here.
			throw new AssertError(ErrorCode.AssertPrompt);
			#endregion
		}

		private List<string> fromJsonStrings(List<JsonElement> json, bool skipNotMathedItem)
		{
			List<string> strings = new List<string>();
			foreach (var item in json)
			{
				if (_JsonElementUtility._isString(item))
				{
					var str = _JsonElementUtility._getAsString(item);
					strings.push(str);
				}
				else
				{
					if (skipNotMathedItem)
					{
						continue;
					}
					throw new OptionError(ErrorCode.StringRequired);
				}
			}
			return strings;
		}
		private List<double> fromJsonNumbers(List<JsonElement> json, bool skipNotMathedItem)
		{
			List<double> numbers = new List<double>();
			foreach (var item in json)
			{
				if (_JsonElementUtility._isNumber(item))
				{
					var doubleValue = _JsonElementUtility._getAsDouble(item);
					numbers.push(doubleValue);
				}
				else
				{
					if (skipNotMathedItem)
					{
						continue;
					}
					throw new OptionError(ErrorCode.NumberRequired);
				}
			}

			return numbers;
		}
		private List<bool> fromJsonBools(List<JsonElement> json, bool skipNotMathedItem)
		{
			List<bool> bools = new List<bool>();
			foreach (var item in json)
			{
				if (_JsonElementUtility._isBoolean(item))
				{
					var boolValue = _JsonElementUtility._getAsBoolean(item);
					bools.push(boolValue);
				}
				else
				{
					if (skipNotMathedItem)
					{
						continue;
					}
					throw new OptionError(ErrorCode.BooleanRequired);
				}
			}

			return bools;
		}

		/// <summary>
		/// Each element is converted to a dictionary by OptionSerializer, with no skipping of
		/// mismatched kinds here.
		/// </summary>
		private List<Dictionary<string, dynamic>> toOptionArray(List<JsonElement> json)
		{
			return OptionSerializer._toObjectArray(json);
		}

		/// <summary>
		/// Unlike fromJson, a non-array value is always wrapped as one item, and both a null input
		/// and a result with no kept items return defaultValue instead of an empty list.
		/// </summary>
		public static List<T> _toArrayOption<T>(JsonElement json, JsonSerializerSettings settings, List<T> defaultValue,_ArrayOptionConverterCallback<T> converterCallback,bool filterOutNullItem = true)
		{
			#region
			List<JsonElement> arrays = null;
			if (_JsonElementUtility._isNull(json))
			{
				return defaultValue;
			}
			if (_JsonElementUtility._isArray(json))
			{
				arrays = _JsonElementUtility._getAsArray(json);
			}
			else
			{
				arrays = new List<JsonElement>() { json };
			}
			List<T> ret = new List<T>();
			foreach (var item in arrays)
			{
				var getValue = converterCallback(item, settings);
				// Null callback results are dropped only when filterOutNullItem is set; otherwise
				// they stay in the list in their original position.
				if (getValue == null && filterOutNullItem)
				{
					continue;
				}
				ret.push(getValue);
			}
			// Example: [null, null] with filtering on leaves ret empty, so defaultValue is
			// returned.
			if (ret.Count <= 0)
			{
				return defaultValue;
			}
			return ret;
			#endregion

		}
	}
}
