// ReSharper disable All

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Recognizes JSON overlay options tagged "type": "ReferenceBand" and reads them into a
    /// _ReferenceBandOverlayOption. canConvert passes an element only if the base overlay check
    /// succeeds and "type" exists, holds a string and equals "ReferenceBand" exactly. fromJson
    /// turns JSON null into null and sends non-objects to _processError before returning null.
    /// Objects are deserialized through OptionSerializer.
    /// </summary>
    public class _ReferenceBandOverlayOptionConverter : _OverlayOptionConverter
    {
        public _ReferenceBandOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            switch(true)
            {
                default:
                if(!base.canConvert(typeToConvert, json, settings)) return false;
                // Checking presence before _getProperty means elements without "type" return false
                // instead of reaching the lookup.
                if(!_JsonElementUtility._hasProperty(json, @"type")) return false;
                var typekind = _JsonElementUtility._getProperty(json, @"type");
                if(!_JsonElementUtility._isString(typekind)) return false;
                // For example {"type":"ReferenceBand"} passes, while {"type":"ReferenceLine"}
                // fails here.
                if(_JsonElementUtility._getAsString(typekind) != @"ReferenceBand") return false;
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
                    _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
                    return null;
                }
                // A fresh _ReferenceBandOverlayOption is created on every call and filled from
                // json by OptionSerializer.deserialize under the given settings.
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize(new GrapeCity.DataVisualization.Options._ReferenceBandOverlayOption(null, false), json, settings);
            }
        }
    }
}
