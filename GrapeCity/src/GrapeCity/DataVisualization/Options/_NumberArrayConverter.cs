using GrapeCity.DataVisualization.Chart;
using System.Text.Json;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
    /** @ignore */
    public class _NumberArrayConverter: JsonConverter<List<double>>
    {
        public _NumberArrayConverter(bool strictMode) : base(strictMode)
        {
        }

        public override List<double> fromJson(JsonElement json, JsonSerializerSettings option)
        {
            // Items the number converter gives null for (JSON null or a rejected value) are left
            // out, like any null item of an array option.
            return _ArrayConverter._toArrayOption<double?>(
                json, option, null, (value, settings) => _processNumber(value, settings), true)?.ConvertAll(number => number.Value);
        }

        double? _processNumber(JsonElement value, JsonSerializerSettings settings)
        {
            return new _NumberConverter(_strictMode, errorCode: ErrorCode.LegalNumberValueRequired).fromJson(value, settings);
        }
    }
}
