/*
 * Reads a concat option from JSON in one of three shapes. A string or number names a ConcatType,
 * an array of numbers becomes a Custom type carrying that array, and an object is deserialized
 * field by field.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public  class _ConcatOptionConverter : _BaseOptionConverter<IConcatOption>
    {
      
        public _ConcatOptionConverter( bool strictMode) : base(strictMode) { }

        public override IConcatOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            int? enumValue;
            ConcatType converted;

            if (_JsonElementUtility._isNull(json))
                return null;

            if (json._isString() || json._isNumber())
            {
                // A null result means the value matches no ConcatType member.
                enumValue = json._toEnumValueOrNull(typeof(ConcatType));
                if (enumValue == null)
                {
                    _processError(json, ErrorCode.UnexpectedValue);
                    return null;
                }

                converted = _NativeExtension._enumValueToEnum<ConcatType>(value: enumValue.Value, enumType: typeof(ConcatType));
                return new _ConcatOption(null, settings.strictMode == true) { type = converted };
            }

            if (json._isArray())
            {
                List<int> output = new List<int>();
                json._enumerateArray((subJson, index) =>
                {
                    // Unlike the other branches, a non-number element throws OptionError instead
                    // of calling _processError, which ends the whole conversion.
                    if (!subJson._isNumber())
                        throw new OptionError(ErrorCode.LegalNumberValueRequired, subJson);

                   // The cast truncates, so [1.7, 3] yields customArray [1, 3].
                   output.push((int)subJson._getAsDouble());
                });
                return new _ConcatOption(null, settings.strictMode == true) { type = ConcatType.Custom, customArray = output };
            }
            if (json._isObject())
            {
                return OptionSerializer.deserialize<_ConcatOption>(new _ConcatOption(), json, settings);
            }
            // Booleans and any other shapes not handled above end here.
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }

    }
}
