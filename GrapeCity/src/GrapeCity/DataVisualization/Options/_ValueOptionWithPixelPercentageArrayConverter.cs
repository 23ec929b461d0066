/*
 * Turns a JSON array into a list of value options by handing each element to a pixel/percentage
 * value converter; a JSON null gives null, not an empty list.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System.Collections.Generic;
    using System.Text.Json;
    using GrapeCity.DataVisualization.TypeScript;

    public class _ValueOptionWithPixelPercentageArrayConverter : JsonConverter<List<IValueOption>>
    {
        public _ValueOptionWithPixelPercentageArrayConverter(bool strictMode)
            : base(strictMode) { }

        public override List<IValueOption> fromJson(JsonElement json, JsonSerializerSettings option)
        {
            if (_JsonElementUtility._isNull(json)) {
                return null;
            }

            return _ArrayConverter._toArrayOption<IValueOption>(json, option, null, this._invokeOptionItemArrayConverter, false);
        }

        private IValueOption _invokeOptionItemArrayConverter(JsonElement jsonItem, JsonSerializerSettings optionItem)
        {
            // A new item converter is built for each element. It uses this converter's strict
            // mode, a minimum percentage of 0 with leftClose set, and no maximum.
            return new _ValueOptionWithPixelPercentageConverter(_strictMode, 0, null, true, false).fromJson(jsonItem, optionItem);
        }
    }
}
