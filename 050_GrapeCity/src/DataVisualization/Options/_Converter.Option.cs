/*
 * Converters that turn JsonElement values into chart option objects, accepting shorthand forms
 * besides full JSON objects. Object input is handed to OptionSerializer.deserialize together with
 * a freshly built option instance, which fills it from the object's properties. Scalar shorthands
 * are mapped directly: a string becomes a format value, a boolean switches hover animation or
 * label position, and numbers or comma-separated strings become label angles. Kinds a converter
 * does not accept are passed to _processError and yield null, the default value or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    #region Converter
    public class _FormatOptionConverter : _BaseOptionConverter<IFormatOption>
    {
        public _FormatOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Accepts a string, an object or null, and every other JSON kind is reported as an
        /// unexpected value.
        /// </summary>
        public override IFormatOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            JsonElement? _value = null;
            if (_JsonElementUtility._isString(json))
            {
                // The string form is stored as the option's value, e.g. "0.00" gives an option
                // whose value is "0.00". The strict flag is true only when settings.strictMode is
                // set and true, while the object branch below always passes false.
                return new _FormatOption(_value, settings.strictMode != null && settings.strictMode != false)
                {
                    value = _JsonElementUtility._getAsString(json)
                };
            }
            if (_JsonElementUtility._isObject(json))
            {
                _value = null;
                return OptionSerializer.deserialize(new _FormatOption(_value, false), json, settings);
            }
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
    public class _HoverAnimationOptionConverter : _BaseOptionConverter<IHoverAnimationOption>
    {
        public _HoverAnimationOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// A boolean is a shorthand: true yields an option built with no source element, and false
        /// yields null, the same result as JSON null.
        /// </summary>
        public override IHoverAnimationOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            JsonElement? _value = null;
            if (_JsonElementUtility._isBoolean(json))
            {
                return _JsonElementUtility._getAsBoolean(json) ? new _HoverAnimationOption(_value, settings.strictMode != null && settings.strictMode != false) : null;
            }
            if (_JsonElementUtility._isObject(json))
            {
                _value = null;
                return OptionSerializer.deserialize(new _HoverAnimationOption(_value, false), json, settings);
            }
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
    public class _LabelsPositionConverter : _EnumConverter
    {
        public _LabelsPositionConverter(bool strictMode, Type enumType, int? defaultValue = null) : base(strictMode, enumType, defaultValue)
        {
        }

        /// <summary>
        /// Booleans are handled before the base enum parsing: false maps to 0 and true maps to
        /// null. Numbers, strings and other kinds fall through to the base converter.
        /// </summary>
        public override int? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            var isBoolean = _JsonElementUtility._isBoolean(json);
            if (isBoolean)
            {
                return _JsonElementUtility._getAsBoolean(json) ? null : (int?)0;
            }
            return base.fromJson(json, settings);
        }
    }

    #region overlay
    public class _ImageOverlayOptionConverter : _OverlayOptionConverter
    {
        public _ImageOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Matches only when the base check passes and the object has a string "type" property
        /// equal to "Image", compared case-sensitively. Because &amp;&amp; short-circuits,
        /// _getProperty runs only after _hasProperty succeeds, and `type` is assigned inside the
        /// expression before its string value is read.
        /// </summary>
        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            JsonElement type = default;
            return base.canConvert(typeToConvert, json, settings)
            && _JsonElementUtility._hasProperty(json, "type") && _JsonElementUtility._isString(type = _JsonElementUtility._getProperty(json, "type"))
            && _JsonElementUtility._getAsString(type) == "Image";
        }

        /// <summary>
        /// Once canConvert has picked this converter, only an object or null is valid input.
        /// </summary>
        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isObject(json))
            {
                return OptionSerializer.deserialize(new _ImageOverlayOption(_value: null, false), json, settings);
            }
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
    public class _FourierTrendlineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _FourierTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Same discriminator check as the image overlay converter, but it requires "type" to equal
        /// "FourierTrendline".
        /// </summary>
        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            JsonElement type = default;
            return base.canConvert(typeToConvert, json, settings)
            && _JsonElementUtility._hasProperty(json, "type") && _JsonElementUtility._isString(type = _JsonElementUtility._getProperty(json, "type"))
            && _JsonElementUtility._getAsString(type) == "FourierTrendline";
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isObject(json))
            {
                return OptionSerializer.deserialize(new _FourierTrendlineOverlayOption(_value: null, false), json, settings);
            }
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
    #endregion

    #region General
    public class _IntegerConverter : JsonConverter<int?>
    {
        /// <summary>
        /// Returned for null input and for any input rejected after _processError.
        /// </summary>
        private int _defaultValue;
        public _IntegerConverter(bool strictMode, int defaultValue) : base(strictMode)
        {
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Null gives the default. A number passes only when _Utility._isInteger accepts it, so 3.0
        /// returns 3 while 2.5, a string or a boolean are reported and give the default.
        /// </summary>
        public override int? fromJson(JsonElement json, JsonSerializerSettings option)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return _defaultValue;
            }
            if (_JsonElementUtility._isNumber(json))
            {
                var _value = _JsonElementUtility._getAsDouble(json);
                if (_Utility._isInteger(_value))
                {
                    return (int)_value;
                }
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return _defaultValue;
        }
    }
    #endregion

    #region range-converter

    public class _LabelAngleConverter : JsonConverter<List<double?>>
    {
        public _LabelAngleConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Always returns a list, never null. A number gives a one-element list, and a boolean is
        /// reported and gives an empty list. Null, objects and other kinds give an empty list
        /// without an error.
        /// </summary>
        public override List<double?> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            var _value = new List<double?>();
            if (_JsonElementUtility._isNumber(json))
            {
                ArrayExtension.push(_value, (double?)_JsonElementUtility._getAsDouble(json));
            }
            else if (_JsonElementUtility._isArray(json))
            {
                foreach (var item in _JsonElementUtility._getAsArray(json))
                {
                    // Each array element is converted by a new _NumberConverter that shares this
                    // converter's strict mode and reports failures with LegalNumberValueRequired.
                    ArrayExtension.push(_value, new _NumberConverter(_strictMode, null, false, ErrorCode.LegalNumberValueRequired).fromJson(item, settings));
                }
            }
            else if (_JsonElementUtility._isString(json))
            {
                // A string is split on commas, and each blank piece keeps its slot as null. For
                // example, "30,,45" splits into "30", "" and "45", which gives [30, null, 45].
                foreach (var str in _JsonElementUtility._getAsString(json).split(","))
                {
                    if (str == null || str.trim() == "")
                    {
                        ArrayExtension.push(_value, (double?)null);
                        continue;
                    }
                    // Trimmed pieces are parsed as base-10 integers, so a fractional piece like
                    // "12.5" does not keep its decimal part.
                    ArrayExtension.push(_value, (double?)Functions.parseInt(str.trim(), 10));
                }
            }
            else if (_JsonElementUtility._isBoolean(json))
            {
                _processError(json, ErrorCode.UnexpectedValue);
            }
            return _value;
        }
    }

    #endregion
    #endregion
}
