/*
 * Reads overlay options whose type is LinearTrendline. canConvert first requires the base overlay
 * check, then a type property that is a string equal to "LinearTrendline". fromJson deserializes
 * an object onto a new _LinearTrendlineOverlayOption and returns null for null. Other kinds are
 * reported as UnexpectedValue and yield null.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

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
            {
                return false;
            }

            if (!_JsonElementUtility._hasProperty(json, "type"))
            {
                return false;
            }

            var type = _JsonElementUtility._getProperty(json, "type");

            // The comparison is exact and case-sensitive, so "Line" or "lineartrendline" is
            // declined here.
            return _JsonElementUtility._isString(type) && _JsonElementUtility._getAsString(type) == "LinearTrendline";
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // The switch value is not used; each case tests json through its when guard.
            switch (json.ValueKind)
            {
                case var _ when _JsonElementUtility._isObject(json):
                    return OptionSerializer.deserialize(new _LinearTrendlineOverlayOption(), json, settings);
                case var _ when _JsonElementUtility._isNull(json):
                    return null;
            }

            _processError(json, ErrorCode.UnexpectedValue);

            return null;
        }
    }
}
