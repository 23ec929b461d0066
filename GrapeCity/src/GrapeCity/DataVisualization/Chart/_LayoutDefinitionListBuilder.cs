/*
 * Groups plot options into runs by layout encoding type and turns each run into a layout
 * definition through the default layout builder collection. When there are no plot options, it
 * returns one plot-list layout definition with an empty plot list instead.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LayoutDefinitionListBuilder
    {
        public static readonly _LayoutDefinitionListBuilder __layoutDefinitionListBuilder = new _LayoutDefinitionListBuilder();

        public List<ILayoutDefinition> _buildLayoutDefinitions(
            IDefinition definition,
            List<Options.IPlotOption> plotOptions,
            List<Options.IAxisOption> axisOptions)
        {
            var layoutOptions = new List<PlotLayout>();

            // The current run starts with no encoding. It takes the encoding of the first plot
            // option placed into it.
            var currentLayoutOption = new PlotLayout(null, new List<Options.IPlotOption>());
            foreach (var plotOption in plotOptions)
            {
                var encoding = plotOption.encodings.layout;

                // A plot option with no layout encoding joins the current run. It gives the run a
                // default encoding only if the run has none yet.
                if (encoding == null)
                {
                    if (currentLayoutOption.LayoutEncoding == null)
                    {
                        currentLayoutOption.LayoutEncoding = new Options._LayoutEncodingOption(null, false);
                    }
                    currentLayoutOption.PlotOptions.push(plotOption);
                    continue;
                }

                if (currentLayoutOption.LayoutEncoding == null)
                {
                    currentLayoutOption.LayoutEncoding = encoding;
                    currentLayoutOption.PlotOptions.push(plotOption);
                    continue;
                }
                else
                {
                    // Runs are split only when the type changes. For plots typed A, none, A, B,
                    // the groups are [A: first three] and [B: last], and each group keeps its
                    // first encoding.
                    if (currentLayoutOption.LayoutEncoding.type == encoding.type)
                    {
                        currentLayoutOption.PlotOptions.push(plotOption);
                        continue;
                    }
                    else
                    {
                        layoutOptions.push(currentLayoutOption);

                        currentLayoutOption = new PlotLayout(encoding, new List<Options.IPlotOption>());
                        currentLayoutOption.PlotOptions.push(plotOption);
                        continue;
                    }
                }
            }
            // This holds whenever at least one plot option was processed, so only an empty plot
            // list leaves no group to add.
            if (currentLayoutOption.LayoutEncoding != null)
            {
                layoutOptions.push(currentLayoutOption);
            }

            var result = new List<ILayoutDefinition>();
            foreach (var layoutOption in layoutOptions)
            {
                // Each group is built with an empty plugin option list.
                var configPluginOptions = new List<Options.IConfigPluginOption>();

                result.push(_BuildInLayoutDefinitionBuilderCollection._defaultBuildInLayoutBuilders()._layoutDefinition(
                    definition,
                    layoutOption.LayoutEncoding,
                    layoutOption.PlotOptions,
                    axisOptions,
                    configPluginOptions
                ));
            }
            // Every group adds one entry, so this fallback is reached only when there were no plot
            // options.
            if (result.Count > 0)
            {
                return result;
            }

            plotOptions = new List<Options.IPlotOption>();
            result.push(new _PlotListLayoutDefinition(definition, plotOptions, axisOptions, null));
            return result;
        }
    }
}
#pragma warning restore 1591
