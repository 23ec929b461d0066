/*
 * Converts a JSON array into a list of IValueOption, returning null for JSON null; otherwise each
 * element goes through a callback that runs the single-value pixel/percentage converter.
 */
using System.Collections.Generic;
using System.Text.Json;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _ValueOptionWithPixelPercentageArrayConverter : JsonConverter<List<IValueOption>>
    {
        public _ValueOptionWithPixelPercentageArrayConverter(bool strictMode) : base(strictMode) { }

        public override List<IValueOption> fromJson(JsonElement json, JsonSerializerSettings option)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }

            return _ArrayConverter._toArrayOption<IValueOption>(json, option, null, new _ArrayOptionConverterCallback<IValueOption>(this._elementConverter), false);
        }

        private IValueOption _elementConverter(JsonElement json, JsonSerializerSettings settings)
        {
            // A fresh converter is built per element, passing minimum 0, no maximum, leftClose
            // true and rightClose false to its number and string parsing.
            return new _ValueOptionWithPixelPercentageConverter(_strictMode, 0, null, true, false).fromJson(json, settings);
        }
    }
}
