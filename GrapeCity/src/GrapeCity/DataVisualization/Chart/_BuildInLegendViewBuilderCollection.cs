/*
 * Picks the legend view for a chart by trying plugin-supplied legend view builders before falling
 * back to a default builder the caller passes in. One shared instance is created lazily under a
 * lock, with an empty builder list and the "LegendViewBuilder" plugin type. _convert lets the base
 * collection see only plugins that implement ILegendViewBuilder. _legendView walks the entries
 * that the base class returns for the given options and plugin collection, and returns the first
 * non-null view.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Defines built-in LegendViewBuilders


    /// </summary>
    public class _BuildInLegendViewBuilderCollection : _BuildInObjectCollection<ILegendViewBuilder>
    {
        static private _BuildInLegendViewBuilderCollection _instance;

        public const string _pluginType = "LegendViewBuilder";
        /// <summary>
        /// Get build-in legend view builders.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        static public _BuildInLegendViewBuilderCollection _defaultBuildInLegendViewBuilders()
        {
            // The Synchronized attribute locks the whole method, so concurrent first calls still
            // create just one instance.
            if (_instance == null)
            {
                _instance = new
                    _BuildInLegendViewBuilderCollection(new List<ILegendViewBuilder>(), _pluginType);
            }
            return _instance;
        }

        public _BuildInLegendViewBuilderCollection(List<ILegendViewBuilder> objects, string type) :
            base(objects, type) { }

        protected override ILegendViewBuilder _convert(IPlugin plugin)
        {
            if (plugin is ILegendViewBuilder)
            {
                return plugin as ILegendViewBuilder;
            }
            return null;
        }

        public ILegendView _legendView(
            IPlotAreaView plotAreaView,
            ILegendDataModel legendDataModel,
            ILegendViewBuilder defaultLegendViewBuilder,
            List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions,
            PluginCollection pluginCollection)
        {
            ILegendView legendView = null;

            var dynamicLegends = this._objects(pluginOptions, pluginCollection);

            foreach (var dynamicLegend in dynamicLegends)
            {
                // Entries are tried in order, so an earlier builder wins; a builder that returns
                // null passes to the next one.
                legendView = dynamicLegend.item._buildLegendView(plotAreaView, legendDataModel);
                if (legendView != null)
                {
                    break;
                }
            }

            // Reached when there are no entries or when every builder returned null.
            if (legendView == null)
            {
                return defaultLegendViewBuilder._buildLegendView(plotAreaView, legendDataModel);
            }
            else
            {
                return legendView;
            }
        }
    }
}
