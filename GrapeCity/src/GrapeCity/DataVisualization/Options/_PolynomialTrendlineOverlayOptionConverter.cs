/*
 * Handles overlay options whose JSON "type" is "PolynomialTrendline". canConvert lets the base
 * overlay converter check first and then tests the type string. fromJson then fills a new
 * _PolynomialTrendlineOverlayOption from the object through OptionSerializer.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _PolynomialTrendlineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _PolynomialTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            if (!base.canConvert(typeToConvert, json, settings))
            {
                return false;
            }
            // The match is an exact, case-sensitive string comparison; a missing or non-string
            // "type" rejects the JSON.
            if (json._hasProperty("type"))
            {
                var by = json._getProperty("type");
                if (by._isString() && by._getAsString() == "PolynomialTrendline")
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            if (json._isObject())
            {
                return OptionSerializer.deserialize<_PolynomialTrendlineOverlayOption>(
                    new _PolynomialTrendlineOverlayOption(), json, settings);
            }
            // Null gives null without an error, but any other non-object value is reported as
            // UnexpectedValue before null is returned.
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
