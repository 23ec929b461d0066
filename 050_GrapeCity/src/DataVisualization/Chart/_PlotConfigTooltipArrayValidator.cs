/*
 * Appends a default _PlotConfigTooltipOption to the tooltip option list when no entry has the
 * scope "DataPoint", and returns the list. Null input is replaced by a new one-element list, and
 * any other list is changed in place and returned.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotConfigTooltipArrayValidator : _BaseValidator<List<IPlotConfigTooltipOption>>
    {
        public _PlotConfigTooltipArrayValidator(bool strictMode = true) : base(strictMode) { }

        public override List<IPlotConfigTooltipOption> validate(List<IPlotConfigTooltipOption> tooltipArray, string propName, dynamic instance)
        {
            if (tooltipArray == null)
            {
                tooltipArray = new List<IPlotConfigTooltipOption>()
                {new _PlotConfigTooltipOption()};
                return tooltipArray;
            }
            else if (tooltipArray.Count == 0)
            {
                tooltipArray.push(new IPlotConfigTooltipOption[] { new _PlotConfigTooltipOption() });
                return tooltipArray;
            }

            var hasDatapointTooltipOption = false;
            // The exact, case-sensitive match decides whether a default is added. A list whose
            // entries all have other scopes grows by one, so two entries become three.
            foreach (var i in tooltipArray)
            {
                if (i.scope == "DataPoint")
                {
                    hasDatapointTooltipOption = true;
                    break;
                }
            }
            if (!hasDatapointTooltipOption)
            {
                tooltipArray.push(new IPlotConfigTooltipOption[] { new _PlotConfigTooltipOption() });
            }

            return tooltipArray;
        }
    }
}
