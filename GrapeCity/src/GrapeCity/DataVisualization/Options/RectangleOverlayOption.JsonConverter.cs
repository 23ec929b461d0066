// ReSharper disable All

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Recognizes JSON overlay options whose "type" is the string "Rectangle" and reads them into a
    /// _RectangleOverlayOption. canConvert defers to the base overlay check first, then requires
    /// "type" to be present, a string and an exact match, returning false at the first failure.
    /// fromJson returns null for JSON null and reports any other non-object with
    /// ErrorCode.UnexpectedValue. An object is deserialized through OptionSerializer into a new
    /// option.
    /// </summary>
    public class _RectangleOverlayOptionConverter : _OverlayOptionConverter
    {
        public _RectangleOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            switch(true)
            {
                default:
                // The base overlay check runs first, so the "type" lookups below only happen for
                // elements it already accepts.
                if(!base.canConvert(typeToConvert, json, settings)) return false;
                if(!_JsonElementUtility._hasProperty(json, @"type")) return false;
                var typekind = _JsonElementUtility._getProperty(json, @"type");
                if(!_JsonElementUtility._isString(typekind)) return false;
                // Only the exact string "Rectangle" matches; "rectangle" returns false.
                if(_JsonElementUtility._getAsString(typekind) != @"Rectangle") return false;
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
                    // A non-object value such as a number or array is reported here and the method
                    // then returns null.
                    _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
                    return null;
                }
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize(new GrapeCity.DataVisualization.Options._RectangleOverlayOption(null, false), json, settings);
            }
        }
    }
}
