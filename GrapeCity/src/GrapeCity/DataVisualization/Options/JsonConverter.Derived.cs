/*
 * Both converters turn a chart option value into a list of transform options or value-encoding
 * options. Each accepts either a JSON array or a single element and runs every item through a
 * private parseOption. Items that come back null are dropped, so callers get an empty list rather
 * than null. The transform converter picks the concrete option class from an explicit "type"
 * property, or, when that is absent, from which marker properties the object carries. The
 * value-encoding converter chooses by whether "field" holds a string or an object. Both fill a
 * fresh instance through OptionSerializer.deserialize.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Collections.Generic;
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.TypeScript;

    public class _TransformOptionOrNullConverter : JsonConverter<List<ITransformOption>>
    {
        public _TransformOptionOrNullConverter(bool strictMode) : base(strictMode) { }

        public override List<ITransformOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // A top-level JSON null yields an empty list, not null, so callers can iterate the
            // result without a check.
            if (_JsonElementUtility._isNull(json))
                return new List<ITransformOption>();

            List<JsonElement> jsonArray;
            if (_JsonElementUtility._isArray(json))
            {
                jsonArray = _JsonElementUtility._getAsArray(json);
            }
            else
            {
                // A single non-array value is wrapped, so a lone object and a one-element array
                // produce the same list.
                jsonArray = new List<JsonElement>
                {
                    json,
                };
            }

            var result = new List<ITransformOption>();
            foreach (var item in jsonArray)
            {
                var value = parseOption(item, settings);
                // Unparseable items are skipped rather than stored. For example, [null,
                // {"aggregate": ...}, 5] yields one aggregate option, and the 5 is reported inside
                // parseOption.
                if (value != null)
                {
                    result.push(value);
                }
            }
            return result;
        }

        private ITransformOption parseOption(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return null;

            // A non-object item is reported as UnexpectedValue through the base converter's
            // _processError and then dropped.
            if (!_JsonElementUtility._isObject(json))
            {
                _processError(json, ErrorCode.UnexpectedValue);
                return null;
            }

            // The "type" property is read as an integer through _EnumConverter and then mapped to
            // TransformType. A missing property leaves type null, which triggers the inference
            // below.
            int? typeValue = _JsonElementUtility._hasProperty(json, "type")
                ? new _EnumConverter(_strictMode, typeof(TransformType)).fromJson(_JsonElementUtility._getProperty(json, "type"), settings)
                : null;

            TransformType? type = typeValue.HasValue
                ? _NativeExtension._enumValueToEnum<TransformType>(typeValue.Value, typeof(TransformType))
                : (TransformType?)null;

            // Without an explicit type, the class is inferred from marker properties in a fixed
            // order, and the first match wins. An object carrying both "aggregate" and
            // "calculate"+"outputAs" becomes Aggregate. The type is assigned after deserializing
            // because the JSON did not supply it. When no marker set matches, the method returns
            // null without reporting an error.
            if (!type.HasValue)
            {
                if (_JsonElementUtility._hasProperty(json, "aggregate"))
                {
                    var r = OptionSerializer.deserialize<_AggregateTransformOption>(new _AggregateTransformOption(), json, settings);
                    r.type = TransformType.Aggregate;
                    return r;
                }

                // Bin is chosen only when all three of "bin", "field" and "outputAs" are present;
                // any subset falls through to the next check.
                if (_JsonElementUtility._hasProperty(json, "bin") && _JsonElementUtility._hasProperty(json, "field") && _JsonElementUtility._hasProperty(json, "outputAs"))
                {
                    var r = OptionSerializer.deserialize<_BinTransformOption>(new _BinTransformOption(), json, settings);
                    r.type = TransformType.Bin;
                    return r;
                }

                if (_JsonElementUtility._hasProperty(json, "calculate") && _JsonElementUtility._hasProperty(json, "outputAs"))
                {
                    var r = OptionSerializer.deserialize<_CalculateTransformOption>(new _CalculateTransformOption(), json, settings);
                    r.type = TransformType.Calculate;
                    return r;
                }

                if (_JsonElementUtility._hasProperty(json, "category") && _JsonElementUtility._hasProperty(json, "valueFieldAs") && _JsonElementUtility._hasProperty(json, "outputAs"))
                {
                    var r = OptionSerializer.deserialize<_UnpivotTransformOption>(new _UnpivotTransformOption(), json, settings);
                    r.type = TransformType.Unpivot;
                    return r;
                }

                return null;
            }

            switch (type.Value)
            {
                case TransformType.Aggregate:
                    return OptionSerializer.deserialize<_AggregateTransformOption>(new _AggregateTransformOption(), json, settings);
                case TransformType.Bin:
                    return OptionSerializer.deserialize<_BinTransformOption>(new _BinTransformOption(), json, settings);
                case TransformType.Calculate:
                    return OptionSerializer.deserialize<_CalculateTransformOption>(new _CalculateTransformOption(), json, settings);
                case TransformType.Unpivot:
                    return OptionSerializer.deserialize<_UnpivotTransformOption>(new _UnpivotTransformOption(), json, settings);
                // Reached for a TransformType value other than the four handled cases. It is
                // reported and dropped like a non-object item.
                default:
                    _processError(json, ErrorCode.UnexpectedValue);
                    return null;
            }
        }
    }

    /// <summary>
    /// Unlike the transform converter, this one derives from _BaseOptionConverter and never calls
    /// _processError. Invalid items are silently discarded.
    /// </summary>
    public class _ValueEncodingOptionsConverter : _BaseOptionConverter<List<IValueEncodingOption>>
    {
        public _ValueEncodingOptionsConverter(bool strictMode) : base(strictMode) { }

        public override List<IValueEncodingOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // Arrays are checked before null. Null or invalid entries inside an array are filtered
            // out by parseOption, so [null] gives an empty list.
            if (_JsonElementUtility._isArray(json))
            {
                var result = new List<IValueEncodingOption>();
                var jsonArray = _JsonElementUtility._getAsArray(json);
                foreach (var item in jsonArray)
                {
                    var value = parseOption(item, settings);
                    if (value != null)
                    {
                        result.push(value);
                    }
                }
                return result;
            }

            if (_JsonElementUtility._isNull(json))
                return new List<IValueEncodingOption>();

            var t = parseOption(json, settings);
            if (t == null)
                return new List<IValueEncodingOption>();

            return new List<IValueEncodingOption> { t };
        }

        private IValueEncodingOption parseOption(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return null;

            // Non-object values, such as strings or numbers, are dropped without an error.
            if (!_JsonElementUtility._isObject(json))
                return null;

            if (!_JsonElementUtility._hasProperty(json, "field"))
                return null;

            var field = _JsonElementUtility._getProperty(json, "field");
            // A string "field" selects the fields encoding. It is kept only if deserialization
            // left its field non-null.
            if (_JsonElementUtility._isString(field))
            {
                var fieldsValueEncoding = OptionSerializer.deserialize<_FieldsValueEncodingOption>(new _FieldsValueEncodingOption(), json, settings);
                if (fieldsValueEncoding.field != null)
                    return fieldsValueEncoding;
                return null;
            }

            // An object "field" first tries the range encoding. If that leaves field null, the
            // plain _ValueEncodingOption is returned, even when its own members are unset.
            if (_JsonElementUtility._isObject(field))
            {
                var rangeFieldValueEncoding = OptionSerializer.deserialize<_RangeFieldValueEncodingOption>(new _RangeFieldValueEncodingOption(), json, settings);
                if (rangeFieldValueEncoding.field != null)
                    return rangeFieldValueEncoding;

                return OptionSerializer.deserialize<_ValueEncodingOption>(new _ValueEncodingOption(), json, settings);
            }

            // A "field" holding a number, boolean, array or null matches neither branch and yields
            // null.
            return null;
        }
    }
}
