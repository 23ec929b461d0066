// ReSharper disable All

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Recognizes JSON overlay options tagged "type": "PowerTrendline" and reads them into a
    /// _PowerTrendlineOverlayOption. canConvert accepts an element only after the base overlay
    /// check passes and "type" exists, is a string and matches exactly; each failed step returns
    /// false. fromJson maps JSON null to null and reports non-objects through _processError. Any
    /// other element goes, with a new option, to OptionSerializer.deserialize.
    /// </summary>
    public class _PowerTrendlineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _PowerTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            // A switch on true with only a default label runs its body exactly once, so it acts as
            // a plain block whose early returns end the method.
            switch(true)
            {
                default:
                if(!base.canConvert(typeToConvert, json, settings)) return false;
                if(!_JsonElementUtility._hasProperty(json, @"type")) return false;
                var typekind = _JsonElementUtility._getProperty(json, @"type");
                if(!_JsonElementUtility._isString(typekind)) return false;
                // String != in C# is ordinal and case-sensitive, so "powertrendline" is rejected
                // here.
                if(_JsonElementUtility._getAsString(typekind) != @"PowerTrendline") return false;
                return true;
            }
        }
        public override GrapeCity.DataVisualization.Options.IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            switch(true)
            {
                default:
                // A JSON null yields a null option without calling _processError, unlike other
                // non-object values.
                if(_JsonElementUtility._isNull(json)) return null;
                if(!_JsonElementUtility._isObject(json))
                {
                    _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
                    return null;
                }
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize(new GrapeCity.DataVisualization.Options._PowerTrendlineOverlayOption(null, false), json, settings);
            }
        }
    }
}
