/*
 * Builds the legend views for a plot area in four ordered stages. First it gathers legend models
 * from each distinct plot definition, using one pick policy built from the plot area's legend
 * options. Next the built-in merge policies rewrite that list in sequence. Then each legend is
 * initialized, with combined legends initializing their children and absorbing the children's
 * items. Finally a view is built for every remaining legend. Merging has to finish before
 * initialization, and initialization before view building, because each stage works on the list
 * the previous stage produced.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendViewsBuilder
    {
        /// <summary>
        /// When no builder is passed, the default legend view builder is used, so this field is
        /// never null.
        /// </summary>
        private readonly ILegendViewBuilder legendViewBuilder;

        public _LegendViewsBuilder(ILegendViewBuilder legendViewBuilder = null)
        {
            this.legendViewBuilder = legendViewBuilder == null ? new _DefaultLegendViewBuilder() : legendViewBuilder;
        }

        public List<ILegendView> build(IPlotAreaView plotAreaView)
        {
            List<ILegendDataModel> legends = new List<ILegendDataModel>();
            // A single pick policy is shared by every legend model builder and every merge policy.
            _LegendOptionPickPolicy pick = new _LegendOptionPickPolicy(plotAreaView._getDefinition()._plotAreaOption.legends);

            foreach (IPlotDefinition legendDefinition in this.pick(plotAreaView))
            {
                List<ILegendDataModel> legendPickResult = new _LegendModelBuilder(legendDefinition)._build(pick);
                if (legendPickResult != null)
                {
                    ArrayExtension.push<ILegendDataModel>(legends, ArrayExtension.toArray<ILegendDataModel>(legendPickResult));
                }
            }

            // Each policy receives the list returned by the previous one, so the order of the
            // policies affects the result.
            List<ILegendMergePolicy> legendMergePolicies = _BuildInLegendMergePolicyCollection._defaultBuildInLegendMergePolicies()._legendMergePolicies(legends, new List<IConfigPluginOption>(), null);
            foreach (ILegendMergePolicy legendMergePolicy in legendMergePolicies)
            {
                legends = legendMergePolicy._merge(legends, pick);
            }

            List<IConfigPluginOption> plugins = plotAreaView._getDefinition()._plotAreaOption.plugins;
            PluginCollection pluginCollection = plotAreaView._getDefinition()._pluginCollection;

            foreach (ILegendDataModel legend in legends)
            {
                // A combined legend is not initialized as a whole; its child legends are
                // initialized instead.
                if (legend is ICombinedLegendDataModel)
                {
                    this.mergeLegendReferences(plotAreaView, legend as ICombinedLegendDataModel);
                }
                else
                {
                    ILegendInitializer initializer = _BuildInLegendInitializerBuilderCollection._buildInLegnedInitializerBuilders()._legendInitializer(plotAreaView, legend, plugins, pluginCollection);
                    if (initializer != null)
                    {
                        initializer._init();
                    }
                }
            }

            // Legends for which no view is produced are skipped.
            List<ILegendView> result = new List<ILegendView>();
            foreach (ILegendDataModel legend in legends)
            {
                ILegendView view = _BuildInLegendViewBuilderCollection._defaultBuildInLegendViewBuilders()._legendView(plotAreaView, legend, this.legendViewBuilder, plugins, pluginCollection);
                if (view != null)
                {
                    ArrayExtension.push<ILegendView>(result, new ILegendView[] { view });
                }
            }

            return ArrayExtension.filter<ILegendView>(result, e => e != null);
        }

        /// <summary>
        /// Initializes each child legend first. Then, only when the combined legend is itself
        /// itemized, it appends the items of every itemized child to the combined legend's item
        /// list, in child order. Children that are not itemized are initialized but contribute no
        /// items.
        /// </summary>
        private void mergeLegendReferences(IPlotAreaView plotAreaView, ICombinedLegendDataModel legend)
        {
            List<IConfigPluginOption> plugins = plotAreaView._getDefinition()._plotAreaOption.plugins;
            PluginCollection pluginCollection = plotAreaView._getDefinition()._pluginCollection;

            foreach (ILegendDataModel sheet in legend._legends)
            {
                ILegendInitializer initializer = _BuildInLegendInitializerBuilderCollection._buildInLegnedInitializerBuilders()._legendInitializer(plotAreaView, sheet, plugins, pluginCollection);
                if (initializer != null)
                {
                    initializer._init();
                }
            }

            if (!(legend is IItemizedLegendDataModel))
            {
                return;
            }
            IItemizedLegendDataModel result = legend as IItemizedLegendDataModel;
            foreach (ILegendDataModel s in legend._legends)
            {
                if (!(s is IItemizedLegendDataModel))
                {
                    continue;
                }
                IItemizedLegendDataModel current = s as IItemizedLegendDataModel;
                ArrayExtension.push<_ItemizedLegendItemDataModel>(result._items(), ArrayExtension.toArray<_ItemizedLegendItemDataModel>(current._items()));
            }
        }

        /// <summary>
        /// Returns each plot view's definition once, in first-seen order, comparing with indexOf.
        /// For example, views with definitions A, B, A give [A, B], so a definition shared by
        /// several views yields its legends only once.
        /// </summary>
        private List<IPlotDefinition> pick(IPlotAreaView plotAreaView)
        {
            List<IPlotDefinition> result = new List<IPlotDefinition>();
            foreach (IPlotView plotView in plotAreaView._getPlotViews())
            {
                IPlotDefinition plotDefinition = plotView._getDefinition();
                if (ArrayExtension.indexOf<IPlotDefinition>(result, plotDefinition) == -1)
                {
                    ArrayExtension.push<IPlotDefinition>(result, new IPlotDefinition[] { plotDefinition });
                }
            }

            return result;
        }
    }
}
