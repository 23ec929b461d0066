/*
 * Reads label angles as a list of nullable numbers from a comma-separated string, an array or a
 * single number. Booleans are reported, and every other kind, including null, gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
	public class _LabelAngleConverter: JsonConverter<List<Double?>> {
		public _LabelAngleConverter(bool strictMode) : base(strictMode) 
		{
		}
		public override List<Double?> fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			var result = new List<Double?>();
			if (_JsonElementUtility._isString(json))
			{
				foreach (var x in _JsonElementUtility._getAsString(json).split(","))
				{
					// Blank pieces keep their place as null entries, so "30,,45" gives [30, null,
					// 45]; other pieces are trimmed and parsed with parseInt in base 10.
					if (x == null || x.trim() == "")
						result.push((Double?)null);
					else
						result.push(Functions.parseInt(x.trim(),10));
				}
			}
			else if (_JsonElementUtility._isArray(json))
			{
				// Each array element goes through its own number converter, which reports a
				// legal-number error.
				foreach (var x in _JsonElementUtility._getAsArray(json))
					result.push(new _NumberConverter(_strictMode, null, false, ErrorCode.LegalNumberValueRequired).fromJson(x, settings));
			}
			else if (_JsonElementUtility._isNumber(json))
			{
				result.push(_JsonElementUtility._getAsDouble(json));
			}
			else if (_JsonElementUtility._isBoolean(json))
			{
				_processError(json, ErrorCode.UnexpectedValue);
			}
			return result;
		}
	}
}
