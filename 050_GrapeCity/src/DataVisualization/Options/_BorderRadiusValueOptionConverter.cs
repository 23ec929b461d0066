/*
 * Reads a single border-radius value from JSON. Strings and numbers go straight to the
 * _BorderRadiusOptionExtension parse helpers. Objects and JSON null are both deserialized into a
 * new _BorderRadiusValueOption. Other kinds of value are reported as UnexpectedValue.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _BorderRadiusValueOptionConverter: _BaseOptionConverter<IBorderRadiusValueOption>
    {
        public _BorderRadiusValueOptionConverter(bool strictMode) : base(strictMode)
        {
        }
        
        public override IBorderRadiusValueOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isString(json))
            {
                var stringValue = _JsonElementUtility._getAsString(json);
                return _BorderRadiusOptionExtension._parseString(stringValue, settings);
            }
            else if (_JsonElementUtility._isNumber(json))
            {
                var numberValue = _JsonElementUtility._getAsDouble(json);
                return _BorderRadiusOptionExtension._parseNumber(numberValue, settings);
            }
            else if (_JsonElementUtility._isObject(json) || _JsonElementUtility._isNull(json))
                return OptionSerializer.deserialize<_BorderRadiusValueOption>(new _BorderRadiusValueOption(null, false), json,
                    settings);
            else
                _processError(json, ErrorCode.UnexpectedValue);

            // Reached only if _processError returns for a value that is not a string, number,
            // object or null.
            return null;
        }
    }
}
