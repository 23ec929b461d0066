/*
 * Recognizes and reads a needle overlay option from JSON. The base overlay check must pass first.
 * The element's "type" must then be the exact string "Needle" before this converter takes it.
 * fromJson fills a new _NeedleOverlayOption from an object through OptionSerializer.deserialize.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    /** @ignore */
    public class _NeedleOverlayOptionConverter : _OverlayOptionConverter
    {
        public _NeedleOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            JsonElement type;
            if (base.canConvert(typeToConvert, json, settings))
            {
                if (_JsonElementUtility._hasProperty(json, "type"))
                {
                    type = _JsonElementUtility._getProperty(json, "type");
                    // A non-string type, or a differently cased value such as "needle", leaves the
                    // element to other converters.
                    if (_JsonElementUtility._isString(type) && (_JsonElementUtility._getAsString(type) == "Needle"))
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // Null is accepted and gives null, with no error.
            if (_JsonElementUtility._isObject(json))
                return OptionSerializer.deserialize<_NeedleOverlayOption>(new _NeedleOverlayOption(), json, settings);
            else if (_JsonElementUtility._isNull(json))
                return null;
            // A number, string or array here is reported as UnexpectedValue and gives null if the
            // handler returns.
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
