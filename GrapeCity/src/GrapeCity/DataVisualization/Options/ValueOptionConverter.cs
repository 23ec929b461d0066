/*
 * Converts JSON elements into value options for chart settings through three converters, each
 * accepting a different set of shapes: bare numbers, unit-suffixed strings, dates, or objects
 * holding a "type" and a "value". All three read the object form the same way: an enum converter
 * reads "type" and a number converter reads "value", both built with the converter's own strict
 * mode. An option is built only when the type is one that converter allows and the value is a
 * non-NaN number. Input matching no accepted shape makes the method return null. New options take
 * their strict flag from the passed settings, not from the converter.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
	/// <summary>
	/// Reads a list of value options, where each entry may be a pixel or a star size.
	/// </summary>
	public class _ValueOptionPixelStarConverter : JsonConverter<List<IValueOption>>
	{
		public _ValueOptionPixelStarConverter(bool strictMode) : base(strictMode) { }

		/// <summary>
		/// An array contributes each of its elements, and a lone string becomes a one-element list.
		/// Any other kind of element, including a bare number, yields an empty list. Entries that
		/// fail to convert stay in the list as null, so the result keeps the input's length and
		/// order.
		/// </summary>
		public override List<IValueOption> fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return new List<IValueOption>();
			}

			List<JsonElement> jsonElements = new List<JsonElement>();
			if (_JsonElementUtility._isArray(json))
			{
				foreach (var jsonElement in _JsonElementUtility._getAsArray(json))
				{
					jsonElements.push(jsonElement);
				}
			}
			else if (_JsonElementUtility._isString(json))
			{
				jsonElements.push(json);
			}

			return jsonElements.map(jsonElement => _valueOptionFromJson(jsonElement, settings));
		}

		/// <summary>
		/// Numbers become pixel options.
		/// </summary>
		private IValueOption _valueOptionFromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			if (_JsonElementUtility._isNumber(json))
			{
				double value = _JsonElementUtility._getAsDouble(json);
				if (Functions.isNaN(value))
				{
					return null;
				}
				return _ValueOptionExtension._pixelValueOption(value);
			}

			if (_JsonElementUtility._isString(json))
			{
				string content = _JsonElementUtility._getAsString(json);
				if (_NativeExtension._isNullOrEmptyString(content))
				{
					return null;
				}

				// The "*" unit is tried first, then "px", then no unit at all. So "2*" becomes a
				// star value of 2, while "20px" and "20" both become pixel values of 20; text that
				// none of them parse gives null.
				double value = _ValueOptionExtension._parseValueWithUnit(content, "*");
				if (!Functions.isNaN(value))
				{
					return _ValueOptionExtension._starValueOption(value);
				}

				value = _ValueOptionExtension._parseValueWithUnit(content, "px");
				if (!Functions.isNaN(value))
				{
					return _ValueOptionExtension._pixelValueOption(value);
				}

				value = _ValueOptionExtension._parseValueWithUnit(content, "");
				if (!Functions.isNaN(value))
				{
					return _ValueOptionExtension._pixelValueOption(value);
				}
				return null;
			}

			if (_JsonElementUtility._isObject(json))
			{
				if (_JsonElementUtility._hasProperty(json, "type"))
				{
					int? type = new _EnumConverter(_strictMode, typeof(ValueOptionType), null).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
					if (type != null)
					{
						ValueOptionType enumType = _NativeExtension._enumValueToEnum<ValueOptionType>((int)type, typeof(ValueOptionType));
						// Only the Available and Pixel types are accepted here; any other type, or
						// a missing "value", falls through to null.
						if ((enumType == ValueOptionType.Available || enumType == ValueOptionType.Pixel) && _JsonElementUtility._hasProperty(json, "value"))
						{
							double? value = new _NumberConverter(_strictMode, null, false, ErrorCode.LegalNumberValueRequired).fromJson(_JsonElementUtility._getProperty(json, "value"), settings);
							if (value != null && !Functions.isNaN((double)value))
							{
								return new _ValueOption(null, settings.strictMode == true)
								{
									type = enumType,
									value = (double)value
								};
							}
						}
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Reads a single value option that holds either a number or a date.
	/// </summary>
	public class _ValueOptionWithNumberDateConverter : _BaseOptionConverter<IValueOption>
	{
		public _ValueOptionWithNumberDateConverter(bool strictMode) : base(strictMode) { }

		public override IValueOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			// The number check runs before the date check, so a numeric element is always stored
			// with the Number type.
			if (_JsonElementUtility._isNumber(json) && !Functions.isNaN(_JsonElementUtility._getAsDouble(json)))
			{
				return new _ValueOption(null, settings.strictMode == true)
				{
					type = ValueOptionType.Number,
					value = _JsonElementUtility._getAsDouble(json)
				};
			}
			if (_JsonElementUtility._isDate(json))
			{
				// A date is stored as its time in milliseconds. A date whose time is NaN returns
				// null here at once instead of going on to the object check.
				double milliseconds = _JsonElementUtility._getAsDate(json).getTime();
				if (!Functions.isNaN(milliseconds))
				{
					return new _ValueOption(null, settings.strictMode == true)
					{
						type = ValueOptionType.Date,
						value = milliseconds
					};
				}
				return null;
			}
			if (_JsonElementUtility._isObject(json))
			{
				if (_JsonElementUtility._hasProperty(json, "type"))
				{
					int? type = new _EnumConverter(_strictMode, typeof(ValueOptionType), null).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
					if (type != null)
					{
						ValueOptionType enumType = _NativeExtension._enumValueToEnum<ValueOptionType>((int)type, typeof(ValueOptionType));
						// The object form accepts only the Number and Date types, matching the two
						// shapes handled above.
						if (enumType == ValueOptionType.Number || enumType == ValueOptionType.Date)
						{
							if (_JsonElementUtility._hasProperty(json, "value"))
							{
								double? value = new _NumberConverter(_strictMode, null, false, ErrorCode.LegalNumberValueRequired).fromJson(_JsonElementUtility._getProperty(json, "value"), settings);

								if (value != null && !Functions.isNaN((double)value))
								{
									return new _ValueOption(null, settings.strictMode == true)
									{
										type = enumType,
										value = (double)value
									};
								}
							}
						}
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Reads a single pixel value option from a string, a number or an object.
	/// </summary>
	public class _ValueOptionWithPixelConverter : _BaseOptionConverter<IValueOption>
	{
		public _ValueOptionWithPixelConverter(bool strictMode) : base(strictMode) { }

		public override IValueOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			IValueOption content;
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			if (_JsonElementUtility._isString(json))
			{
				// A string the pixel parser rejects is not returned at once. It falls through to
				// the number and object checks, which a string never matches, so it ends as null.
				content = _ValueOptionExtension._parseStringPixelValueOption(_JsonElementUtility._getAsString(json));
				if (content != null)
				{
					return content;
				}
			}
			if (_JsonElementUtility._isNumber(json))
			{
				double value = _JsonElementUtility._getAsDouble(json);
				if (!Functions.isNaN(value))
				{
					return new _ValueOption(null, settings.strictMode == true)
					{
						type = ValueOptionType.Pixel,
						value = value
					};
				}
			}
			if (_JsonElementUtility._isObject(json) && _JsonElementUtility._hasProperty(json, "type"))
			{
				int? type = new _EnumConverter(_strictMode, typeof(ValueOptionType), null).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
				if (type != null)
				{
					ValueOptionType enumType = _NativeExtension._enumValueToEnum<ValueOptionType>((int)type, typeof(ValueOptionType));
					// Only the Pixel type is accepted in object form, unlike the list converter
					// above, which also takes Available.
					if (enumType == ValueOptionType.Pixel && _JsonElementUtility._hasProperty(json, "value"))
					{
						double? value = new _NumberConverter(_strictMode, null, false, ErrorCode.LegalNumberValueRequired).fromJson(_JsonElementUtility._getProperty(json, "value"), settings);
						if (value != null && !Functions.isNaN((double)value))
						{
							return new _ValueOption(null, settings.strictMode == true)
							{
								type = enumType,
								value = (double)value
							};
						}
					}
				}
			}
			return null;
		}
	}

}
