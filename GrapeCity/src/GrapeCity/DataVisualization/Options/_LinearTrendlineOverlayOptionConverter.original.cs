/*
 * Picks out and reads the linear trendline entry in an overlay list. canConvert first requires the
 * base converter's check. It then needs a "type" property whose value is exactly the string
 * "LinearTrendline". fromJson deserializes an object into a _LinearTrendlineOverlayOption, returns
 * null for JSON null, and reports every other kind as an unexpected value.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _LinearTrendlineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _LinearTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            if (!base.canConvert(typeToConvert, json, settings))
                return false;
            // If "type" is absent, is not a string, or differs in case or spelling, the method
            // returns false, so other overlay converters can claim the value.
            if (_JsonElementUtility._hasProperty(json, "type"))
            {
                JsonElement type = _JsonElementUtility._getProperty(json, "type");
                return _JsonElementUtility._isString(type)
                    && _JsonElementUtility._getAsString(type) == "LinearTrendline";
            }
            return false;
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return null;
            if (_JsonElementUtility._isObject(json))
                return OptionSerializer.deserialize<_LinearTrendlineOverlayOption>(new _LinearTrendlineOverlayOption(), json, settings);
            this._processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
