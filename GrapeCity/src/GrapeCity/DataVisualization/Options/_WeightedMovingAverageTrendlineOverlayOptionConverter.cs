/*
 * Picks out and reads the weighted moving average trendline overlay from a JSON overlay option.
 * canConvert accepts an element only if the base overlay check passes and its "type" is exactly
 * that string. fromJson then fills a new option object through OptionSerializer.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System;
    using System.Text.Json;

    public class _WeightedMovingAverageTrendlineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _WeightedMovingAverageTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode) { }

        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            if (!base.canConvert(typeToConvert, json, settings)) {
                return false;
            }

            if (_JsonElementUtility._hasProperty(json, "type")) {
                var jsonOverlayType = _JsonElementUtility._getProperty(json, "type");
                // The comparison is ordinal and case-sensitive, and a type that is not a string is
                // refused.
                if (_JsonElementUtility._isString(jsonOverlayType) && _JsonElementUtility._getAsString(jsonOverlayType) == "WeightedMovingAverageTrendline") {
                    return true;
                }
            }

            return false;
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json)) {
                return null;
            }

            if (_JsonElementUtility._isObject(json)) {
                return OptionSerializer.deserialize<_WeightedMovingAverageTrendlineOverlayOption>(
                    new _WeightedMovingAverageTrendlineOverlayOption(null, false), json, settings);
            }

            // Any element that is neither null nor an object is reported and yields null.
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
