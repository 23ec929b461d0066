// ReSharper disable All

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Recognizes plot-config JSON shaped like a Sankey configuration and reads it into a
    /// _SankeyPlotConfigOption. Unlike the overlay converters, canConvert uses no "type" tag: once
    /// the base plot-config check passes, the presence of either a "node" or a "flow" property is
    /// enough. fromJson returns null for JSON null and reports a non-object via _processError with
    /// UnexpectedValue. Otherwise it deserializes into a new option.
    /// </summary>
    public class _SankeyPlotConfigOptionConverter : _PlotConfigOptionConverter
    {
        public _SankeyPlotConfigOptionConverter(bool strictMode) : base(strictMode)
        {
        }
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            switch(true)
            {
                default:
                if(!base.canConvert(typeToConvert, json, settings)) return false;
                // Only property names are checked, not their values: {"node": null} passes here,
                // {"flow": 1} passes on the next line, and {} returns false.
                if(_JsonElementUtility._hasProperty(json, @"node")) return true;
                if(!_JsonElementUtility._hasProperty(json, @"flow")) return false;
                return true;
            }
        }
        public override GrapeCity.DataVisualization.Options.IPlotConfigOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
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
                // The element is deserialized into a new _SankeyPlotConfigOption through
                // OptionSerializer with the caller's settings.
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize(new GrapeCity.DataVisualization.Options._SankeyPlotConfigOption(null, false), json, settings);
            }
        }
    }
}
