/*
 * Turns a JSON object into a _PlotConfigOption built from that element, with strict mode on only
 * when settings.strictMode is set and not false; null and every non-object value give null without
 * reporting an error.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _PlotConfigOptionConverter : _BaseOptionConverter<IPlotConfigOption>
    {
        public _PlotConfigOptionConverter(bool strictMode) : base(strictMode)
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
                return new _PlotConfigOption(json, settings.strictMode != null && settings.strictMode != false);
            }
            return null;
        }
    }
}
