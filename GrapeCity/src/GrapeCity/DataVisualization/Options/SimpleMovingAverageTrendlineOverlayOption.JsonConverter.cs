// ReSharper disable All

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Recognizes JSON overlay options tagged "type": "MovingAverageTrendline" and reads them into
    /// a _SimpleMovingAverageTrendlineOverlayOption. canConvert requires the base overlay check to
    /// pass and "type" to be present, a JSON string and an exact match, returning false at the
    /// first failure. fromJson returns null for JSON null and reports non-objects through
    /// _processError with UnexpectedValue. Objects are deserialized through OptionSerializer into a
    /// new option.
    /// </summary>
    public class _SimpleMovingAverageTrendlineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _SimpleMovingAverageTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            switch(true)
            {
                default:
                if(!base.canConvert(typeToConvert, json, settings)) return false;
                if(!_JsonElementUtility._hasProperty(json, @"type")) return false;
                var typekind = _JsonElementUtility._getProperty(json, @"type");
                if(!_JsonElementUtility._isString(typekind)) return false;
                // The accepted tag is exactly "MovingAverageTrendline"; a value such as
                // "SimpleMovingAverageTrendline" does not match and returns false.
                if(_JsonElementUtility._getAsString(typekind) != @"MovingAverageTrendline") return false;
                return true;
            }
        }
        public override GrapeCity.DataVisualization.Options.IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            switch(true)
            {
                default:
                if(_JsonElementUtility._isNull(json)) return null;
                if(!_JsonElementUtility._isObject(json))
                {
                    // After the error is reported, the method returns null rather than a partly
                    // filled option.
                    _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
                    return null;
                }
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize(new GrapeCity.DataVisualization.Options._SimpleMovingAverageTrendlineOverlayOption(null, false), json, settings);
            }
        }
    }
}
