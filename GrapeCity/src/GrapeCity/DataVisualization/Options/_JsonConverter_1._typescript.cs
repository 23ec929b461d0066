/*
 * Base for the option converters: it keeps the strict flag that decides whether _processError
 * throws, and leaves fromJson to subclasses.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options
{
	public abstract class JsonConverter<T>
	{
		protected readonly bool _strictMode;
		public JsonConverter(bool strictMode)
		{
			_strictMode = strictMode;
		}
		public virtual bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
		{
			return true;
		}
		public abstract T fromJson(JsonElement json, JsonSerializerSettings option);
		public string toJson(T value)
		{
			return null;
		}

		protected void _processError(JsonElement value, ErrorCode errorCode = ErrorCode.UnexpectedValue)
		{
			// Outside strict mode the error is ignored and the caller picks its own fallback
			// value.
			if (_strictMode)
			{
				throw new OptionError(errorCode, value);
			}
		}
	}
}
