/*
 * Deserializes a plot config option that may be of a derived type. Null and non-object JSON give
 * null. An object is handed to OptionSerializer._deserializeToDerivedType together with
 * _PlotConfigOptionConverter, _PlotConfigOption and this converter's strict mode, and its result
 * is returned.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _PlotConfigOptionDerivedTypeConverter : _BaseOptionConverter<IPlotConfigOption>
    {
        public _PlotConfigOptionDerivedTypeConverter(bool strictMode) : base(strictMode)
        {
        }

        public override IPlotConfigOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            if (json._isObject())
            {
                return OptionSerializer._deserializeToDerivedType<IPlotConfigOption>(json, settings,
                    typeof(_PlotConfigOptionConverter), this._strictMode, typeof(_PlotConfigOption));
            }
            return null;
        }
    }
}
