/*
 * Makes sure a list of plot text options contains at least one entry whose scope is "DataPoint".
 * If no entry has that scope, a default text option is appended to the caller's list, and the same
 * list is returned.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotConfigTextValidator : _BaseValidator<List<IPlotConfigTextOption>>
    {
        public _PlotConfigTextValidator(bool strictMode = true)
            : base(strictMode)
        {
        }

        public override List<IPlotConfigTextOption> validate(List<IPlotConfigTextOption> texts, string propName, object instance)
        {
            // An empty list gets one default option and returns early, because the scope search
            // below would find nothing anyway.
            if (texts.Count == 0)
            {
                texts.push(new _PlotConfigTextOption(default(JsonElement?), default(bool)));
                return texts;
            }
            bool flag = false;
            foreach (IPlotConfigTextOption text in texts)
            {
                // The scope match compares exact strings, so a different letter case does not
                // count.
                if (text.scope == "DataPoint")
                {
                    flag = true;
                    break;
                }
            }
            // The default option is appended at the end, so entries the caller supplied keep their
            // positions.
            if (!flag)
            {
                texts.push(new _PlotConfigTextOption(default(JsonElement?), default(bool)));
            }
            return texts;
        }
    }
}
