/*
 * Builds the legend views for a plot area in four ordered stages. First it collects the distinct
 * plot definitions and builds legend data models from each, using a pick policy over the plot
 * area's legend options. Next, merge policies run over the whole model list. Then each legend is
 * initialized, with combined legends initialized per component. Finally, each legend gets a view
 * from the built-in view builder collection, with this instance's view builder passed as the
 * fallback. Models are merged before they are initialized, and initialized before views are made.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendViewsBuilder
    {
        private readonly ILegendViewBuilder legendViewBuilder;

        public _LegendViewsBuilder(ILegendViewBuilder? legendViewBuilder = null)
        {
            // A null argument falls back to the default builder, so the field is never null.
            this.legendViewBuilder = legendViewBuilder != null ? legendViewBuilder : new _DefaultLegendViewBuilder();
        }

        public List<ILegendView> build(IPlotAreaView plotAreaView)
        {
            var legendModels = new List<ILegendDataModel>();
            var pickPolicy = new _LegendOptionPickPolicy(plotAreaView._getDefinition()._plotAreaOption.legends);
            var plotDefinitions = this.getPlotDefinitions(plotAreaView);
            foreach (var legend in plotDefinitions)
            {
                var models = new _LegendModelBuilder(legend)._build(pickPolicy);
                if (models != null)
                {
                    // Adds every model built for this definition to the single flat list.
                    legendModels.push(models.toArray());
                }
            }

            List<ILegendDataModel> legends = legendModels;
            // Each policy receives the previous policy's output, so merges chain in the order the
            // policies are yielded.
            foreach (var policy in _BuildInLegendMergePolicyCollection._defaultBuildInLegendMergePolicies()._legendMergePolicies(legends, new List<IConfigPluginOption>(), null))
            {
                legends = policy._merge(legends, pickPolicy);
            }

            var plugins = plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = plotAreaView._getDefinition()._pluginCollection;
            foreach (var legend in legends)
            {
                if (legend is ICombinedLegendDataModel combinedLegend)
                {
                    this.initCombinedLegend(plotAreaView, combinedLegend);
                }
                else
                {
                    // When no initializer matches, the legend is left as the merge step produced
                    // it.
                    var initializer = _BuildInLegendInitializerBuilderCollection._buildInLegnedInitializerBuilders()._legendInitializer(plotAreaView, legend, plugins, pluginCollection);
                    initializer?._init();
                }
            }

            var legendViews = new List<ILegendView>();
            foreach (var lgnd in legends)
            {
                var legendView = _BuildInLegendViewBuilderCollection._defaultBuildInLegendViewBuilders()._legendView(plotAreaView, lgnd, legendViewBuilder, plugins, pluginCollection);
                if (legendView != null)
                {
                    legendViews.push(legendView);
                }
            }

            // Only the non-null views are returned.
            return legendViews.filter(it => it != null);
        }

        private void initCombinedLegend(IPlotAreaView plotAreaView, ICombinedLegendDataModel combinedLegend)
        {
            var plugins = plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = plotAreaView._getDefinition()._pluginCollection;
            foreach (var legend in combinedLegend._legends)
            {
                var initializer = _BuildInLegendInitializerBuilderCollection._buildInLegnedInitializerBuilders()._legendInitializer(plotAreaView, legend, plugins, pluginCollection);
                initializer?._init();
            }

            // The component items are gathered only when the combined legend is itself itemized.
            if (!(combinedLegend is IItemizedLegendDataModel itemizedCombinedLegend)) return;

            foreach (var legend in combinedLegend._legends)
            {
                if (legend is IItemizedLegendDataModel itemizedLegend)
                {
                    // Runs after the component initializers above, so each component's item list
                    // is copied as it stands once initialized.
                    itemizedCombinedLegend._items().push(itemizedLegend._items().toArray());
                }
            }
        }

        private List<IPlotDefinition> getPlotDefinitions(IPlotAreaView plotAreaView)
        {
            var definitions = new List<IPlotDefinition>();
            foreach (var plotView in plotAreaView._getPlotViews())
            {
                var definition = plotView._getDefinition();
                // Plot views that share a definition add it once. For example, three views where
                // two share definition A give [A, B], so A's legends are built only once.
                if (definitions.indexOf(definition) == -1)
                {
                    definitions.push(definition);
                }
            }

            return definitions;
        }
    }
}
