/*
 * These converters turn JSON elements into option values: integer enum codes, overlay option
 * objects chosen by their "type" string, lists of field names, and font size and weight strings.
 * Each fromJson follows the same order. JSON null returns early, the accepted shapes are
 * converted, and any other input goes to _processError with UnexpectedValue, after which the
 * method returns null. Each overlay converter pairs a canConvert test, which checks the base
 * condition and then an exact "type" string, with a fromJson that fills a fresh option instance
 * through OptionSerializer.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options 
{
    /// <summary>
    /// Converts a JSON string or number into the integer code of the enum type given at
    /// construction, using _AnyTypeExtension._toEnumValueOrNull for the lookup.
    /// </summary>
    public class _EnumConverter : JsonConverter<Nullable<int>> {
        
        private System.Type enumType;
        
        /// <summary>
        /// Returned only when the JSON itself is null. A value that cannot be matched returns null
        /// after the error, not this default.
        /// </summary>
        private Nullable<int> defaultValue;
        
        public _EnumConverter(bool strictMode, System.Type enumType, Nullable<int> defaultValue = default(Nullable<int>)) : 
                base(strictMode) {
            this.enumType = enumType;
            this.defaultValue = defaultValue;
        }
        
        public override Nullable<int> fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            Nullable<int> value = default(Nullable<int>);
            // Null is checked first, so a JSON null yields defaultValue. That is itself null when
            // the optional constructor argument was left out.
            if (_JsonElementUtility._isNull(new Nullable<JsonElement>(json))) {
                return this.defaultValue;
            }
            // Booleans, objects and arrays skip the lookup and go straight to the error. A string
            // or number that the lookup cannot match also falls through to it.
            if (_JsonElementUtility._isString(json) || _JsonElementUtility._isNumber(json)) {
                value = _AnyTypeExtension._toEnumValueOrNull(json, this.enumType);
                if (value.HasValue) {
                    return value;
                }
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return default(Nullable<int>);
        }
    }
    
    public class _ErrorBarOptionConverter : _OverlayOptionConverter {
        
        public _ErrorBarOptionConverter(bool strictMode) : 
                base(strictMode) {
        }
        
        /// <summary>
        /// All three checks must pass. For example, {"type":"ErrorBar"} is accepted if the base
        /// accepts it, {"type":"errorbar"} is rejected because string == is an ordinal,
        /// case-sensitive comparison, and {"type":5} is rejected at the string check.
        /// </summary>
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            JsonElement prop = default(JsonElement);
            if (!base.canConvert(typeToConvert, json, settings)) {
                return false;
            }
            if (!_JsonElementUtility._hasProperty(json, "type")) {
                return false;
            }
            // The property is read only after _hasProperty has confirmed it exists.
            prop = _JsonElementUtility._getProperty(json, "type");
            if (!_JsonElementUtility._isString(prop)) {
                return false;
            }
            return (_JsonElementUtility._getAsString(prop) == "ErrorBar");
        }
        
        public override IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            if (_JsonElementUtility._isNull(new Nullable<JsonElement>(json))) {
                return null;
            }
            if (_JsonElementUtility._isObject(json)) {
                // A new _ErrorBarOption is created without JSON and then populated from this
                // object by OptionSerializer. Non-object, non-null input such as a string or array
                // is reported instead.
                return OptionSerializer.deserialize<_ErrorBarOption>(new _ErrorBarOption(default(Nullable<JsonElement>), false), new Nullable<JsonElement>(json), settings);
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
    
    public class _ExponentialMovingAverageTrendlineOverlayOptionConverter : _OverlayOptionConverter {
        
        public _ExponentialMovingAverageTrendlineOverlayOptionConverter(bool strictMode) : 
                base(strictMode) {
        }
        
        /// <summary>
        /// The same selection scheme as the error bar converter, but matched against
        /// "ExponentialMovingAverageTrendline".
        /// </summary>
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            JsonElement prop = default(JsonElement);
            if (!base.canConvert(typeToConvert, json, settings)) {
                return false;
            }
            if (!_JsonElementUtility._hasProperty(json, "type")) {
                return false;
            }
            prop = _JsonElementUtility._getProperty(json, "type");
            if (!_JsonElementUtility._isString(prop)) {
                return false;
            }
            // The match is exact, so an element whose type is "ExponentialTrendline" is not
            // claimed here, and this converter's type is not claimed by that converter.
            return (_JsonElementUtility._getAsString(prop) == "ExponentialMovingAverageTrendline");
        }
        
        public override IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            if (_JsonElementUtility._isNull(new Nullable<JsonElement>(json))) {
                return null;
            }
            if (_JsonElementUtility._isObject(json)) {
                return OptionSerializer.deserialize<_ExponentialMovingAverageTrendlineOverlayOption>(new _ExponentialMovingAverageTrendlineOverlayOption(default(Nullable<JsonElement>), false), new Nullable<JsonElement>(json), settings);
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
    
    public class _ExponentialTrendlineOverlayOptionConverter : _OverlayOptionConverter {
        
        public _ExponentialTrendlineOverlayOptionConverter(bool strictMode) : 
                base(strictMode) {
        }
        
        /// <summary>
        /// Accepts only elements whose "type" string is exactly "ExponentialTrendline", after the
        /// base check passes.
        /// </summary>
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            JsonElement prop = default(JsonElement);
            if (!base.canConvert(typeToConvert, json, settings)) {
                return false;
            }
            if (!_JsonElementUtility._hasProperty(json, "type")) {
                return false;
            }
            prop = _JsonElementUtility._getProperty(json, "type");
            if (!_JsonElementUtility._isString(prop)) {
                return false;
            }
            return (_JsonElementUtility._getAsString(prop) == "ExponentialTrendline");
        }
        
        public override IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            if (_JsonElementUtility._isNull(new Nullable<JsonElement>(json))) {
                return null;
            }
            if (_JsonElementUtility._isObject(json)) {
                // The object is deserialized into a new _ExponentialTrendlineOverlayOption in the
                // same way as the other overlay converters.
                return OptionSerializer.deserialize<_ExponentialTrendlineOverlayOption>(new _ExponentialTrendlineOverlayOption(default(Nullable<JsonElement>), false), new Nullable<JsonElement>(json), settings);
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
    
    /// <summary>
    /// Reads field names from either a JSON array of strings or a single comma-separated string,
    /// returning them as a list in their input order.
    /// </summary>
    public class _FieldNameConverter : JsonConverter<List<string>> {
        
        public _FieldNameConverter(bool strictMode) : 
                base(strictMode) {
        }
        
        public override List<string> fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            List<string> result = default(List<string>);
            if (_JsonElementUtility._isNull(new Nullable<JsonElement>(json))) {
                return null;
            }
            if (_JsonElementUtility._isArray(json)) {
                result = new List<string>();
                // Each non-string item is reported and left out of the result, while the remaining
                // items are kept. For example, ["a", 1, "b"] gives ["a", "b"] plus one error for
                // the 1, provided _processError returns.
                foreach (JsonElement item in _JsonElementUtility._getAsArray(json)) {
                    if (_JsonElementUtility._isString(item)) {
                        ArrayExtension.push<string>(result, new string[] {
                                        _JsonElementUtility._getAsString(item)});
                    }
                    else {
                        _processError(item, ErrorCode.UnexpectedValue);
                    }
                }
                return result;
            }
            if (_JsonElementUtility._isString(json)) {
                // A plain string is split rather than wrapped, so "a, b" yields two names instead
                // of one.
                return this.splitFieldNames(_JsonElementUtility._getAsString(json));
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
        
        /// <summary>
        /// Each part returned by _split on "," is trimmed, then normalized, and then added. Because
        /// nothing is filtered, a part that is empty after trimming still produces an entry.
        /// </summary>
        private List<string> splitFieldNames(string text) {
            List<string> result = new List<string>();
            foreach (string part in _EscapedCharacterStringUtility._split(text, ",")) {
                string name = _EscapedCharacterStringUtility._normalize(_EscapedCharacterStringUtility._trim(part));
                ArrayExtension.push<string>(result, new string[] {
                                name});
            }
            return result;
        }
    }
    
    /// <summary>
    /// A string font size passes through unchanged, and a number is turned into text with
    /// NumberExtension.toString. Null returns null, and other shapes are reported as errors.
    /// </summary>
    public class _FontSizeConverter : JsonConverter<string> {
        
        public _FontSizeConverter(bool strictMode) : 
                base(strictMode) {
        }

        public override string fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            double number = default(double);
            if (_JsonElementUtility._isNull(new Nullable<JsonElement>(json))) {
                return null;
            }
            if (_JsonElementUtility._isString(json)) {
                return _JsonElementUtility._getAsString(json);
            }
            if (_JsonElementUtility._isNumber(json)) {
                number = _JsonElementUtility._getAsDouble(json);
                // A NaN number is not converted and falls through to the error report.
                if (!Functions.isNaN(number)) {
                    return NumberExtension.toString(number);
                }
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
    
    /// <summary>
    /// Like the font size converter, except that numeric weights are given a suffix that string
    /// weights never receive from this code.
    /// </summary>
    public class _FontWeightConverter : JsonConverter<string> {
        
        public _FontWeightConverter(bool strictMode) : 
                base(strictMode) {
        }
        
        public override string fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings) {
            double number = default(double);
            if (_JsonElementUtility._isNull(new Nullable<JsonElement>(json))) {
                return null;
            }
            if (_JsonElementUtility._isString(json)) {
                return _JsonElementUtility._getAsString(json);
            }
            if (_JsonElementUtility._isNumber(json)) {
                number = _JsonElementUtility._getAsDouble(json);
                if (!Functions.isNaN(number)) {
                    // A number such as 700 becomes NumberExtension.toString(700) followed by
                    // "_NumberFlag_", whereas the string "bold" is returned unchanged. The suffix
                    // is what separates the two cases in the resulting string.
                    return NumberExtension.toString(number) + "_NumberFlag_";
                }
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
