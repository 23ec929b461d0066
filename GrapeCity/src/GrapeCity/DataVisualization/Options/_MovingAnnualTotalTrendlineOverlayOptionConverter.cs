/*
 * Recognizes and reads a moving annual total trendline overlay from a JSON element. canConvert
 * claims an element only when the base overlay check passes and its "type" property is the exact
 * string "MovingAnnualTotalTrendline". fromJson then fills a fresh
 * _MovingAnnualTotalTrendlineOverlayOption from the JSON object through
 * OptionSerializer.deserialize.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    /** @ignore */
    public class _MovingAnnualTotalTrendlineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _MovingAnnualTotalTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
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
                    // The match is case-sensitive, so "movingAnnualTotalTrendline" or a non-string
                    // type such as 5 makes this converter decline the element.
                    if (_JsonElementUtility._isString(type) && (_JsonElementUtility._getAsString(type) == "MovingAnnualTotalTrendline"))
                        return true;
                    else
                        return false;
                }
                else
                {
                    // Without a type property the element cannot be tied to this overlay kind.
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
            if (_JsonElementUtility._isObject(json))
                return OptionSerializer.deserialize<_MovingAnnualTotalTrendlineOverlayOption>(new _MovingAnnualTotalTrendlineOverlayOption(), json, settings);
            else if (_JsonElementUtility._isNull(json))
                return null;
            // Other kinds of element, such as a number or an array, are reported as
            // UnexpectedValue and give null if the error handler returns.
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
