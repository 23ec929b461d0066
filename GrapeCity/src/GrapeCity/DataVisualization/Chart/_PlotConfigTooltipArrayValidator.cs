/*
 * Makes sure a list of plot tooltip options contains at least one entry whose scope is
 * "DataPoint". A null input is replaced by a new list holding one default tooltip option. An empty
 * list, or a list with no "DataPoint" entry, gets a default option appended. In those cases the
 * caller's own list is changed and returned.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotConfigTooltipArrayValidator : _BaseValidator<List<IPlotConfigTooltipOption>>
    {
        public _PlotConfigTooltipArrayValidator(bool strictMode = true)
            : base(strictMode)
        {
        }

        public override List<IPlotConfigTooltipOption> validate(List<IPlotConfigTooltipOption> tooltipArray, string propName, object instance)
        {
            // Only this null case returns a new list. In every other case the caller's list object
            // is returned.
            if (tooltipArray == null)
            {
                tooltipArray = new List<IPlotConfigTooltipOption>
                {
                    new _PlotConfigTooltipOption(default(JsonElement?), default(bool))
                };
                return tooltipArray;
            }
            if (tooltipArray.Count == 0)
            {
                tooltipArray.push(new _PlotConfigTooltipOption(default(JsonElement?), default(bool)));
                return tooltipArray;
            }
            // Stops at the first "DataPoint" match, and the comparison uses exact string equality.
            bool flag = false;
            foreach (IPlotConfigTooltipOption tooltip in tooltipArray)
            {
                if (tooltip.scope == "DataPoint")
                {
                    flag = true;
                    break;
                }
            }
            // Nothing is removed. A list whose tooltips all have other scopes keeps them and gains
            // one default option at the end.
            if (!flag)
            {
                tooltipArray.push(new _PlotConfigTooltipOption(default(JsonElement?), default(bool)));
            }
            return tooltipArray;
        }
    }
}
