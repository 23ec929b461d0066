/*
 * Turns JSON chart option values into typed option objects for text decoration, text overlay
 * groups, tooltips and tracker lists. Each converter passes a strict-mode flag to its base class
 * and overrides fromJson. fromJson checks the kind of the JsonElement, then either returns null,
 * builds an option object and fills it through OptionSerializer.deserialize, or reports
 * ErrorCode.UnexpectedValue through _processError and returns null. Text decoration also accepts a
 * bit-flag integer or a comma-separated list of names. The tracker converter maps each array
 * element through _fromJsonImp, which picks the option class from the element's "type" property.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.DataVisualization.Options
{
    public class _TextDecorationOptionConverter : _BaseOptionConverter<ITextDecorationOption>
    {
        public _TextDecorationOptionConverter(bool strictMode)
            : base(strictMode) 
        {
        }

        /// <summary>
        /// JSON null gives null, a string is parsed as names, a number as bit flags, and an object
        /// is deserialized field by field. Any other kind, such as a boolean or an array, is
        /// reported as an unexpected value.
        /// </summary>
        public override ITextDecorationOption? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            else if (_JsonElementUtility._isString(json))
            {
                return _newTextDecorationOptionFromString(_JsonElementUtility._getAsString(json), settings);
            }
            else if (_JsonElementUtility._isNumber(json))
            {
                return _newTextDecorationOptionFromInt(_JsonElementUtility._getAsInt(json), settings);
            }
            else if (_JsonElementUtility._isObject(json))
            {
                _TextDecorationOption option = new _TextDecorationOption();
                return OptionSerializer.deserialize<_TextDecorationOption>(option, json, settings);
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }

        private ITextDecorationOption? _newTextDecorationOptionFromInt(int textDecoration, JsonSerializerSettings settings)
        {
            // Bit 1 is overline, bit 2 is line-through and bit 4 is underline, so 5 (binary 101)
            // gives overline and underline true and lineThrough false. Unlike the string form,
            // this path sets all three flags to an explicit true or false.
            var overline = (textDecoration & 0x01) != 0;
            var lineThrough = (textDecoration & 0x02) != 0;
            var underline = (textDecoration & 0x04) != 0;
            JsonElement? json = null;
            return new _TextDecorationOption(json, settings.strictMode == true)
            {
                overline = overline,
                lineThrough = lineThrough,
                underline = underline
            };
        }

        private ITextDecorationOption? _newTextDecorationOptionFromString(string v, JsonSerializerSettings settings)
        {
            // The flags start as null, so any name missing from the string leaves its flag unset
            // rather than false.
            bool? overline = null;
            bool? lineThrough = null;
            bool? underline = null;
            
            // Splits on commas with 3 passed as the limit. For example, "Overline, Underline" sets
            // overline and underline to true and leaves lineThrough null.
            var items = StringExtension.split(v, ",", 3);
            foreach (string item in items)
            {
                // The parameter v is reused to hold the trimmed item. A C# string switch matches
                // case-sensitively, so "underline" in lower case is not recognized.
                v = StringExtension.trim(item);
                switch (v)
                {
                    case "Overline":
                        overline = true;
                        break;
                    case "LineThrough":
                        lineThrough = true;
                        break;
                    case "Underline":
                        underline = true;
                        break;
                    // "None" and any unknown name are skipped without raising an error, so "None"
                    // alone returns an option with all three flags null.
                    case "None":
                    default:
                        break;
                }
            }
            JsonElement? json = null;
            return new _TextDecorationOption(json, settings.strictMode == true)
            {
                overline = overline,
                lineThrough = lineThrough,
                underline = underline
            };
        }
    }

    public class _TextGroupOverlayOptionConverter : _OverlayOptionConverter
    {
        public _TextGroupOverlayOptionConverter(bool strictMode)
            : base(strictMode)
        {
        }

        /// <summary>
        /// Accepts the element only when the base converter accepts it and its "type" property is
        /// exactly the string "Text". A missing type, a non-string type or any other text returns
        /// false.
        /// </summary>
        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            if (base.canConvert(typeToConvert, json, settings))
            {
                if (_JsonElementUtility._hasProperty(json, "type"))
                {
                    JsonElement type = _JsonElementUtility._getProperty(json, "type");
                    if (_JsonElementUtility._isString(type) && _JsonElementUtility._getAsString(type) == "Text")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only an object is deserialized. Null returns null, and any other kind is reported as an
        /// error.
        /// </summary>
        public override IOverlayOption? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isObject(json))
            {
                var option = new _TextGroupOverlayOption();
                return OptionSerializer.deserialize<_TextGroupOverlayOption>(option, json, settings);
            }
            else if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }

    public class _ToolTipConverter : _BaseOptionConverter<IPlotConfigTooltipOption>
    {
        public _ToolTipConverter(bool strictMode)
            : base(strictMode) 
        {

        }
        /// <summary>
        /// A value that is neither null nor an object returns null without calling _processError,
        /// unlike the other converters here.
        /// </summary>
        public override IPlotConfigTooltipOption? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            else if (_JsonElementUtility._isObject(json))
            {
                IPlotConfigTooltipOption? option = OptionSerializer.deserialize<_PlotConfigTooltipOption>(new _PlotConfigTooltipOption(), json, settings);
                // After the general deserialization, scope is read again through _StringConverter
                // and assigned, replacing any value deserialize gave it.
                if (_JsonElementUtility._hasProperty(json, "scope"))
                {
                    option.scope = new _StringConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "scope"), settings);
                }
                return option;
            }
            return null;
        }
    }

    public class _TrackerOptionOrNullConverter : _BaseOptionConverter<List<ITrackerOption>?>
    {
        public _TrackerOptionOrNullConverter(bool strictMode)
            : base(strictMode)
        {   
        }

        public override List<ITrackerOption>? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // Each array element is converted by _fromJsonImp, and the results are collected into
            // a new list.
            return _ArrayConverter._toArrayOption<ITrackerOption>(json, settings, new List<ITrackerOption>(), (element, elementSettings) => _fromJsonImp(element, elementSettings), true);
        }

        /// <summary>
        /// For an object, the "type" property picks the class: CrossX and CrossY deserialize into a
        /// track line option, and Area into a track area option. A missing or unrecognized type,
        /// any other enum value, or a non-object value falls through to the unexpected-value error.
        /// JSON null returns null with no error.
        /// </summary>
        public ITrackerOption? _fromJsonImp(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            else if (_JsonElementUtility._isObject(json))
            {
                if (_JsonElementUtility._hasProperty(json, "type"))
                {
                    // The enum converter gives null when the type text does not map to a
                    // TrackerType, and that case then falls through to the error below.
                    var type = new _EnumConverter(_strictMode, typeof(TrackerType), null).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
                    if (type != null) 
                    {
                        var trackerType = _NativeExtension._enumValueToEnum<TrackerType>(type.Value, typeof(TrackerType));
                        switch (trackerType)
                        {
                            case TrackerType.CrossX:
                            case TrackerType.CrossY:
                                return OptionSerializer.deserialize<_TrackLineOption>(new _TrackLineOption(), json, settings);
                            case TrackerType.Area:
                                return OptionSerializer.deserialize<_TrackAreaOption>(new _TrackAreaOption(), json, settings);
                        }
                    }
                }
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }

}
