/*
 * Picks out and reads the line overlay entry in an overlay list. canConvert claims a JSON value
 * only when the base check passes and its "type" property is the string "Line". fromJson then
 * deserializes an object into a _LineOverlayOption, returns null for JSON null, and reports any
 * other kind as an unexpected value.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _LineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _LineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            if (!base.canConvert(typeToConvert, json, settings))
                return false;
            // A missing "type" property, a non-string type, or a different spelling such as "line"
            // all return false, because the comparison is exact.
            if (_JsonElementUtility._hasProperty(json, "type"))
            {
                JsonElement type = _JsonElementUtility._getProperty(json, "type");
                return _JsonElementUtility._isString(type)
                    && _JsonElementUtility._getAsString(type) == "Line";
            }
            return false;
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return null;
            if (_JsonElementUtility._isObject(json))
                return OptionSerializer.deserialize<_LineOverlayOption>(new _LineOverlayOption(), json, settings);
            this._processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
