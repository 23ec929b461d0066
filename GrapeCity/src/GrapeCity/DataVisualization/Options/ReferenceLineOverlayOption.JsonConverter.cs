// ReSharper disable All

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Recognizes JSON overlay options whose "type" string is exactly "ReferenceLine" and reads
    /// them into a _ReferenceLineOverlayOption. canConvert runs the base overlay check, then the
    /// presence, string-kind and value checks on "type", stopping with false at the first that
    /// fails. fromJson yields null for JSON null and reports a non-object through _processError
    /// with UnexpectedValue. For an object it returns OptionSerializer.deserialize's result on a
    /// new option.
    /// </summary>
    public class _ReferenceLineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _ReferenceLineOverlayOptionConverter(bool strictMode) : base(strictMode)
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
                // A "type" holding a number or object, such as {"type": 3}, fails here before any
                // string comparison.
                if(!_JsonElementUtility._isString(typekind)) return false;
                if(_JsonElementUtility._getAsString(typekind) != @"ReferenceLine") return false;
                return true;
            }
        }
        public override GrapeCity.DataVisualization.Options.IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            switch(true)
            {
                default:
                // Null input is not an error; it simply produces no option.
                if(_JsonElementUtility._isNull(json)) return null;
                if(!_JsonElementUtility._isObject(json))
                {
                    _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
                    return null;
                }
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize(new GrapeCity.DataVisualization.Options._ReferenceLineOverlayOption(null, false), json, settings);
            }
        }
    }
}
