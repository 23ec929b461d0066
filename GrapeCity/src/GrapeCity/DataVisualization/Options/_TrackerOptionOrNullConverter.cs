using GrapeCity.DataVisualization.Chart;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
	/// <summary>
	/// <see cref="JsonConverter"/> to convert to/from tracker options or null value.
	/// </summary>
	public class _TrackerOptionOrNullConverter : _BaseOptionConverter<List<ITrackerOption>>
	{
		/// <summary>
		/// Type converter constructor.
		/// </summary>
		/// <param name="strictMode">
		/// True to deserialize option strictly.
		/// </param>
		public _TrackerOptionOrNullConverter(bool strictMode) : base(strictMode)
		{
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
		public override List<ITrackerOption> fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			{
				// Each array element goes through _fromJsonImp; an element that cannot be read
				// yields null and reports an error instead of stopping the whole list.
				return _ArrayConverter._toArrayOption<ITrackerOption>(json, settings, new List<ITrackerOption>(), new _ArrayOptionConverterCallback<ITrackerOption>((element, elementSettings) => _fromJsonImp(element, elementSettings)), true);
			}
		}

		/// <summary>
		/// Chooses the tracker option class from the "type" property: CrossY and Line become a line
		/// tracker, Area becomes an area tracker.
		/// </summary>
		public ITrackerOption _fromJsonImp(JsonElement json, JsonSerializerSettings settings)
		{
			{
				if (_JsonElementUtility._isNull(json))
				{
					return null;
				}
				else
				{
					if (_JsonElementUtility._isObject(json))
					{
						if (_JsonElementUtility._hasProperty(json, "type"))
						{
							// Type names are mapped to enum values through the enum converter,
							// which may report its own error in strict mode.
							int? typeValue = new _EnumConverter(_strictMode, typeof(TrackerType), null).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
							if (typeValue.HasValue)
							{
								TrackerType type = _NativeExtension._enumValueToEnum<TrackerType>(typeValue.Value, typeof(TrackerType));
								if (type == TrackerType.CrossY || type == TrackerType.Line)
								{
									return OptionSerializer.deserialize<_TrackLineOption>(new _TrackLineOption(null, false), json, settings);
								}
								else if (type == TrackerType.Area)
								{
									return OptionSerializer.deserialize<_TrackAreaOption>(new _TrackAreaOption(null, false), json, settings);
								}
							}
						}
					}
				}
				// Reached for non-objects, objects without a readable "type", or a tracker type
				// with no matching option class.
				_processError(json, ErrorCode.UnexpectedValue);
				return null;
			}
		}
	}
}
