/*
 * Reads a nullable 32-bit integer from JSON, returning the default given at construction for null
 * input.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _IntegerConverter: JsonConverter<Int32?> {
		private Int32 _defaultValue;
		public _IntegerConverter(bool strictMode, Int32 defaultValue) : base(strictMode) 
		{
			this._defaultValue = defaultValue;
		}
		public override Int32? fromJson(JsonElement json, JsonSerializerSettings option)
		{
			if (_JsonElementUtility._isNull(json))
				return this._defaultValue;
			if (_JsonElementUtility._isNumber(json))
			{
				var _double = _JsonElementUtility._getAsDouble(json);
				if (_Utility._isInteger(_double))
					return (Int32)_double;
			}
			// Reached for non-numbers and for numbers the integer check rejects; the error is
			// reported, and the default is still returned.
			_processError(json, ErrorCode.UnexpectedValue);
			return this._defaultValue;
		}
	}
}
