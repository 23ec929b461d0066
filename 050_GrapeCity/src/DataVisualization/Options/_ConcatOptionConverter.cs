/*
 * Reads a concat option from any JSON shape and maps each shape to a _ConcatOption. A string or
 * number is looked up as a ConcatType value. An array of numbers becomes a Custom type holding
 * those numbers. An object is deserialized field by field. Null gives null with no error, and any
 * other input is reported and also gives null.
 */
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Handles the deserialization of an <see cref="IConcatOption"/>.
    /// </summary>
    public class _ConcatOptionConverter : _BaseOptionConverter<IConcatOption>
    {
        public _ConcatOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <inheritdoc/>
        public override IConcatOption? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            switch (json.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.String:
                case JsonValueKind.Number:
                    // A string or number that matches no ConcatType breaks out of the switch and
                    // is reported as UnexpectedValue below.
                    var enumValue = _AnyTypeExtension._toEnumValueOrNull(json, typeof(ConcatType));
                    if (enumValue.HasValue)
                    {
                        return new _ConcatOption(null, settings.strictMode == true) { type = _NativeExtension._enumValueToEnum<ConcatType>(enumValue.Value, typeof(ConcatType)) };
                    }
                    break;
                case JsonValueKind.Array:
                    var values = new List<int>();
                    // Any non-numeric entry throws OptionError right away instead of going through
                    // _processError, so one bad element stops the whole array from being read.
                    _JsonElementUtility._enumerateArray(json, (item, index) => {
                        switch (item.ValueKind)
                        {
                            case JsonValueKind.Number:
                                // The cast to int drops the fraction, so 2.7 is stored as 2.
                                values.push((int)_JsonElementUtility._getAsDouble(item));
                                break;
                            default:
                                throw new OptionError(ErrorCode.LegalNumberValueRequired, item);
                        }
                    });
                    // An array always means ConcatType.Custom, and an empty array gives an empty
                    // customArray.
                    return new _ConcatOption(null, settings.strictMode == true) { type = ConcatType.Custom, customArray = values };
                case JsonValueKind.Object:
                    return OptionSerializer.deserialize<_ConcatOption>(new _ConcatOption(), json, settings);
                case JsonValueKind.Undefined:
                case JsonValueKind.False:
                case JsonValueKind.True:
                // Booleans and undefined values share the error path with unmatched enum values.
                default:
                    break;
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
