/*
 * Reads a bin option from JSON. JSON null and false give no option. True gives a _BinOption whose
 * steps list is empty. An object is deserialized by OptionSerializer into a new _BinOption. Any
 * other kind of value is passed to _processError with UnexpectedValue.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _BinOptionConverter: _BaseOptionConverter<IBinOption>
    {
        public _BinOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override IBinOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            List<double> result = null;
            JsonElement? jsonElement = null;

            if (_JsonElementUtility._isNull(json))
                return null;
            else if (_JsonElementUtility._isBoolean(json))
            {
                if (_JsonElementUtility._getAsBoolean(json))
                {
                    result = new List<double>();
                    jsonElement = null;
                    // The strict flag comes from settings, and the empty steps list is the whole
                    // content of the option built from true.
                    return new _BinOption(jsonElement, settings.strictMode == true)
                    {
                        steps = result
                    };
                }
                else
                {
                    return null;
                }
            }
            else if (_JsonElementUtility._isObject(json))
            {
                jsonElement = null;
                // Here the new instance is built with strict set to false. The settings, including
                // their strict mode, go to the deserializer instead.
                return OptionSerializer.deserialize<_BinOption>(new _BinOption(jsonElement, false),
                    json, settings);
            }
            else
                _processError(json, ErrorCode.UnexpectedValue);
            // Reached only when _processError returns for a value that is not null, a boolean or
            // an object.
            return null;
        }
    }
}
