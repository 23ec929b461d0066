/*
 * Recognizes and reads a weighted-moving-average trendline overlay option from JSON. canConvert
 * first defers to the base overlay check, then requires a string "type" equal to
 * "WeightedMovingAverageTrendline". fromJson deserializes objects into a new
 * _WeightedMovingAverageTrendlineOverlayOption, returns null for JSON null and reports anything
 * else as UnexpectedValue.
 */
using System.Text.Json;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _WeightedMovingAverageTrendlineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _WeightedMovingAverageTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode) { }

        public override bool canConvert(System.Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            switch (true)
            {
            case true when !base.canConvert(typeToConvert, json, settings):
                return false;

            // The match is exact and case-sensitive; a missing or non-string type, or any other
            // name, yields false.
            case true when _JsonElementUtility._hasProperty(json, "type"):
                var type = _JsonElementUtility._getProperty(json, "type");
                switch (true)
                {
                case true when _JsonElementUtility._isString(type):
                    switch (true)
                    {
                    case true when _JsonElementUtility._getAsString(type) == "WeightedMovingAverageTrendline":
                        return true;

                    default:
                        return false;
                    }
                default:
                    return false;
                }
            default:
                return false;
            }
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            switch (true)
            {
            case true when _JsonElementUtility._isObject(json):
                // The target instance is built with no source element and false strictMode, then
                // OptionSerializer.deserialize populates it from json under the given settings.
                return OptionSerializer.deserialize<_WeightedMovingAverageTrendlineOverlayOption>(new _WeightedMovingAverageTrendlineOverlayOption(default(JsonElement?), false), json, settings);

            case true when _JsonElementUtility._isNull(json):
                return null;

            default:
                _processError(json, ErrorCode.UnexpectedValue);
                return null;
            }
        }
    }
}
