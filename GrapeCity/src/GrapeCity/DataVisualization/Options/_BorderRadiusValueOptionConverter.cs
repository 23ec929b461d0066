/*
 * Parses a single border radius value. Strings and numbers go to the same _parseString and
 * _parseNumber helpers that the border radius converter uses for each axis. Objects are
 * deserialized into a new _BorderRadiusValueOption.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;
    
#nullable enable
    /** @hidden */
    public class _BorderRadiusValueOptionConverter : _BaseOptionConverter<IBorderRadiusValueOption>
    {
        public _BorderRadiusValueOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override IBorderRadiusValueOption? fromJson(JsonElement json, JsonSerializerSettings settings) {
            if (_JsonElementUtility._isString(json))
            {
                return _BorderRadiusOptionExtension._parseString(_JsonElementUtility._getAsString(json), settings);
            }

            if (_JsonElementUtility._isNumber(json))
            {
                return _BorderRadiusOptionExtension._parseNumber(_JsonElementUtility._getAsDouble(json), settings);
            }

            // Unlike the other converters here, JSON null does not return null at once. It is
            // passed to OptionSerializer along with objects, so the serializer decides the result.
            if (_JsonElementUtility._isObject(json) || _JsonElementUtility._isNull(json))
            {
                return OptionSerializer.deserialize(new _BorderRadiusValueOption(default(JsonElement?), false), json, settings);
            }

            // Any other kind, such as a boolean, is reported as UnexpectedValue.
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
#nullable restore
}
