/*
 * Converters that turn JSON elements into chart option values. The two overlay converters accept
 * JSON only when its "type" property holds their exact name, then fill a new overlay option
 * through OptionSerializer. The list converters build lists of names or numbers from single values
 * or arrays. The number converters map null and bad input to a default or null. Unexpected input
 * goes to _processError, and the converters then return null or their default.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _MovingAnnualTotalTrendlineOverlayOptionConverter : _OverlayOptionConverter
	{
		public _MovingAnnualTotalTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
		{
		}
		/// <summary>
		/// Accepts only when the base check passes and "type" is a string equal to
		/// "MovingAnnualTotalTrendline". The match is case-sensitive, so
		/// "movingAnnualTotalTrendline" is rejected.
		/// </summary>
		public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
		{
			if (!base.canConvert(typeToConvert, json, settings))
			{
				return false;
			}

			if (!_JsonElementUtility._hasProperty(json, "type"))
			{
				return false;
			}

			var type = _JsonElementUtility._getProperty(json, "type");

			if (_JsonElementUtility._isString(type) && _JsonElementUtility._getAsString(type) == "MovingAnnualTotalTrendline")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deserialize object.
		/// </summary>
		/// <param name="json">JSON object to deserialize.</param>
		/// <param name="settings">Deserialization settings.</param>
		/// <returns>Converted object or null if JSON is not supported.</returns>
		public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}

			if (_JsonElementUtility._isObject(json))
			{
				// Each call fills a new option instance, so separate JSON objects never share one
				// result.
				return OptionSerializer.deserialize(new _MovingAnnualTotalTrendlineOverlayOption(), json, settings);
			}

			// A non-null value that is not an object, such as the number 5, is reported as
			// UnexpectedValue and gives null.
			_processError(json, ErrorCode.UnexpectedValue);
			return null;
		}
	}
	public class _NameArrayOptionConverter : JsonConverter<List<string>>
	{
		public _NameArrayOptionConverter(bool strictMode) : base(strictMode)
		{
		}
		/// <summary>
		/// Accepts four shapes. JSON null gives null rather than an empty list. An array converts
		/// each element. A string is split on commas, so "a,b" gives two names. Any other single
		/// value is wrapped in a one-element list.
		/// </summary>
		public override List<string> fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			List<string> result;

			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			else if (_JsonElementUtility._isArray(json))
			{
				result = this._toArray(_JsonElementUtility._getAsArray(json), settings);
			}
			else if (_JsonElementUtility._isString(json))
			{
				return StringExtension.split(_JsonElementUtility._getAsString(json), ",");
			}
			else
			{
				result = this._toArray(new List<JsonElement>() { json }, settings);
			}

			return result;
		}
		private List<string> _toArray(List<JsonElement> x, JsonSerializerSettings settings)
		{
			var result = new List<string>();
			foreach (var e in x)
			{
				// A new _StringConverter is made for each element with this converter's strict
				// mode, and its result is added whatever it is.
				var r = (new _StringConverter(_strictMode)).fromJson(e, settings);
				result.push(r);
			}
			return result;
		}
	}
	public class _NeedleOverlayOptionConverter : _OverlayOptionConverter
	{
		public _NeedleOverlayOptionConverter(bool strictMode) : base(strictMode)
		{
		}
		/// <summary>
		/// Same selection rule as the trendline converter, matched on the exact string "Needle".
		/// </summary>
		public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
		{
			if (!base.canConvert(typeToConvert, json, settings))
			{
				return false;
			}

			if (!_JsonElementUtility._hasProperty(json, "type"))
			{
				return false;
			}

			var type = _JsonElementUtility._getProperty(json, "type");

			if (_JsonElementUtility._isString(type) && _JsonElementUtility._getAsString(type) == "Needle")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deserialize object.
		/// </summary>
		/// <param name="json">JSON object to deserialize.</param>
		/// <param name="settings">Deserialization settings.</param>
		/// <returns>Converted object or null if JSON is not supported.</returns>
		public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}

			if (_JsonElementUtility._isObject(json))
			{
				return OptionSerializer.deserialize(new _NeedleOverlayOption(), json, settings);
			}

			_processError(json, ErrorCode.UnexpectedValue);
			return null;
		}
	}
	public class _NumberArrayConverter : JsonConverter<List<double>>
	{
		public _NumberArrayConverter(bool strictMode) : base(strictMode)
		{
		}
		/// <summary>
		/// Every element is read with _NumberConverter and no default. A non-number element is
		/// reported with LegalNumberValueRequired, and elements read as null are left out.
		/// </summary>
		public override List<double> fromJson(JsonElement json, JsonSerializerSettings option)
		{
			return _ArrayConverter._toArrayOption<double?>(json, option, null, (x, y) =>
			{
				return new _NumberConverter(_strictMode, null, false, ErrorCode.LegalNumberValueRequired).fromJson(x, y);
			}, true)?.ConvertAll(x => x.Value);
		}
	}

	/// <summary>
	/// Convert number.
	/// </summary>
	public class _NumberConverter : JsonConverter<double?>
	{
		/// <summary>
		/// Returned for JSON null, for a non-number and for NaN, so callers can receive this value
		/// in place of null.
		/// </summary>
		double? _defaultValue;
		/// <summary>
		/// Reported for a non-number or NaN. An integer mismatch always uses IntegerValueRequired
		/// instead.
		/// </summary>
		ErrorCode _errorCode;
		bool _isInteger;
		public _NumberConverter(bool strictMode, double? defaultValue = null, bool isInteger = false, ErrorCode errorCode = ErrorCode.LegalNumberValueRequired) : base(strictMode)
		{
			this._defaultValue = defaultValue;
			this._errorCode = errorCode;
			this._isInteger = isInteger;
		}
		public override double? fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return this._defaultValue;
			}

			if (_JsonElementUtility._isNumber(json))
			{
				var value = _JsonElementUtility._getAsDouble(json);

				// The integer check reports but does not return. With isInteger set, 2.5 is
				// reported and 2.5 is still returned.
				if (this._isInteger && !_Utility._isInteger(value))
				{
					_processError(json, ErrorCode.IntegerValueRequired);
				}

				// A NaN reading is reported with the configured code and replaced by the default.
				if (Functions.isNaN(value))
				{
					_processError(json, this._errorCode);
					return this._defaultValue;
				}
				return value;
			}

			_processError(json, this._errorCode);
			return this._defaultValue;
		}
	}

	/// <summary>
	/// Convert number.
	/// </summary>
	public class _NumberOrNullOrAutoNumberConverter : JsonConverter<double?>
	{
		public _NumberOrNullOrAutoNumberConverter(bool strictMode) : base(strictMode)
		{
		}
		public override double? fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}

			// Only "auto" and "Auto" count as the automatic value and map to null, like JSON null.
			// "AUTO" falls through and is reported as UnexpectedValue.
			if (_JsonElementUtility._isString(json) && (_JsonElementUtility._getAsString(json) == "auto" || _JsonElementUtility._getAsString(json) == "Auto"))
			{
				return null;
			}

			if (_JsonElementUtility._isNumber(json))
			{
				return _JsonElementUtility._getAsDouble(json);
			}
			_processError(json, ErrorCode.UnexpectedValue);
			return null;
		}
	}

	/// <summary>
	/// Convert Option.
	/// </summary>
	public class _OptionConverter : _BaseOptionConverter<IOption>
	{
		string _optionType;
		bool _emptyReturnNull;
		public _OptionConverter(bool strictMode, string optionType, bool emptyReturnNull = false) : base(strictMode)
		{
			this._optionType = optionType;
			this._emptyReturnNull = emptyReturnNull;
		}
		public override IOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}

			// With emptyReturnNull set, an empty element gives null before the object check runs,
			// so it is never reported.
			if (this._emptyReturnNull && _JsonElementUtility._isEmpty(json))
			{
				return null;
			}

			// A non-object is reported but not returned early, so it is still passed to
			// _createOption with the stored option type.
			if (!_JsonElementUtility._isObject(json))
			{
				_processError(json, ErrorCode.UnexpectedValue);
			}

			return OptionSerializer._createOption<IOption>(this._optionType, json, settings);
		}
	}
}
