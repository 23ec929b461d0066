/*
 * Appends a default _PlotConfigTextOption to the plot text option list when no entry has the scope
 * "DataPoint", including when the list is empty. It returns that same list instance.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotConfigTextValidator : _BaseValidator<List<IPlotConfigTextOption>>
    {
        public _PlotConfigTextValidator(bool strictMode = true) : base(strictMode) { }

        public override List<IPlotConfigTextOption> validate(List<IPlotConfigTextOption> texts, string propName, dynamic instance)
        {
            // The list is read without a null check, so callers must pass a non-null list.
            if (texts.Count == 0)
            {
                texts.push(new IPlotConfigTextOption[] { new _PlotConfigTextOption() });
                return texts;
            }

            bool hasDatapointTextOption = false;
            // The scope comparison is exact and case-sensitive, so "datapoint" in another case
            // does not count. The loop stops at the first match.
            foreach (var textOption in texts)
            {
                if (textOption.scope == "DataPoint")
                {
                    hasDatapointTextOption = true;
                    break;
                }
            }

            if (!hasDatapointTextOption)
            {
                texts.push(new IPlotConfigTextOption[] { new _PlotConfigTextOption() });
            }

            return texts;
        }
    }
}
