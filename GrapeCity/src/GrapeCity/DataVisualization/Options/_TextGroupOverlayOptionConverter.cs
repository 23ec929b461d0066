using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
	/// <summary>
	/// <see cref="JsonConverter"/> to convert to/from text group overlay option.
	/// </summary>
	public class _TextGroupOverlayOptionConverter : _OverlayOptionConverter
	{
		/// <summary>
		/// Type converter constructor.
		/// </summary>
		/// <param name="strictMode">
		/// True to deserialize option strictly.
		/// </param>
		public _TextGroupOverlayOptionConverter(bool strictMode) : base(strictMode)
		{
		}

		/// <summary>
		/// Determines if converter can convert given json element.
		/// </summary>
		/// <param name="typeToConvert">
		/// Target type to convert to.
		/// </param>
		/// <param name="json">
		/// <see cref="JsonElement"/> to convert.
		/// </param>
		/// <param name="settings">
		/// <see cref="JsonSerializerSettings"/> parameter for nested converters.
		/// </param>
		/// <returns>
		/// if converter can convert specified json element.
		/// </returns>
		public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
		{
			{
				// Matches only objects the base overlay converter accepts and that carry a "type"
				// property equal to the string "Text", so other overlay kinds fall through to
				// their own converters.
				if (!base.canConvert(typeToConvert, json, settings) || !_JsonElementUtility._hasProperty(json, "type"))
				{
					return false;
				}
				JsonElement type = _JsonElementUtility._getProperty(json, "type");
				return _JsonElementUtility._isString(type) && _JsonElementUtility._getAsString(type) == "Text";
			}
		}

		/// <summary>
		/// Converts json element into typescript object.
		/// </summary>
		/// <param name="json">
		/// <see cref="JsonElement"/> to convert.
		/// </param>
		/// <param name="settings">
		/// <see cref="JsonSerializerSettings"/> parameter for nested converters.
		/// </param>
		/// <returns>
		/// Converted typescript object.
		/// </returns>
		public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			{
				// Only an object or null is valid here; an object is filled into a new text group
				// overlay option.
				if (_JsonElementUtility._isObject(json))
				{
					return OptionSerializer.deserialize<_TextGroupOverlayOption>(new _TextGroupOverlayOption(null, false), json, settings);
				}
				else
				{
					if (_JsonElementUtility._isNull(json))
					{
						return null;
					}
				}
				// Any other JSON kind, such as a string, number or array, is reported as an
				// unexpected value and yields no overlay.
				_processError(json, ErrorCode.UnexpectedValue);
				return null;
			}
		}
	}
}
