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
            return _ArrayConverter._toArrayOption<double>(
                json, option, null, (value, settings) => _processNumber(value, settings), true);
        }

        /// <summary>
        /// The cast throws if the number converter returns null, which happens for JSON null or a
        /// rejected value when no default is set.
        /// </summary>
        double _processNumber(JsonElement value, JsonSerializerSettings settings)
        {
            return (double)(new _NumberConverter(_strictMode, errorCode: ErrorCode.LegalNumberValueRequired).fromJson(value, settings));
        }
    }
}
