/*
 * Reads plot text options into a list, accepting either an array of them or a single value on its
 * own; each entry is deserialized by OptionSerializer into a fresh _PlotConfigTextOption.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _PlotConfigTextConverter : JsonConverter<List<IPlotConfigTextOption>>
    {
        public _PlotConfigTextConverter(bool strictMode) : base(strictMode)
        {
        }

        public override List<IPlotConfigTextOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            var by = new List<IPlotConfigTextOption>();

            // Any non-array input, null included, takes the else branch and is deserialized as one
            // entry, so that list always holds exactly one item.
            if (json._isArray())
            {
                foreach (var cb in json._getAsArray())
                {
                    // Null array elements are skipped, so the list can be shorter than the array.
                    if (_JsonElementUtility._isNull(cb))
                    {
                        continue;
                    }
                    by.push(OptionSerializer.deserialize<_PlotConfigTextOption>(new _PlotConfigTextOption(), cb,
                        settings));
                }
            }
            else
            {
                by.push(OptionSerializer.deserialize<_PlotConfigTextOption>(new _PlotConfigTextOption(), json,
                    settings));
            }
            return by;
        }
    }
}
