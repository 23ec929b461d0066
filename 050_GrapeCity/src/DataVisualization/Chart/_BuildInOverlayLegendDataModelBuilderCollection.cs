/*
 * Holds the built-in overlay legend data model builders, registered under the plugin type
 * "OverlayLegendDataModel", and asks them in turn for a legend data model. A lazily created shared
 * default holds only the overlay color legend builder. _overlayLegendDataModel walks the builders
 * that _objects yields for the given options and plugins, and returns the first model that is not
 * null.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInOverlayLegendDataModelBuilderCollection : _BuildInObjectCollection<IOverlayLegendDataModelBuilder>
    {
        private static _BuildInOverlayLegendDataModelBuilderCollection __defaultBuildInOverlayLegendDataModelBuilders;
        public const string _pluginType = "OverlayLegendDataModel";
        /// <summary>
        /// Synchronized runs the lazy creation under a lock, so concurrent first calls share a
        /// single instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInOverlayLegendDataModelBuilderCollection _defaultBuildInOverlayLegendDataModelBuilders()
        {
            if (__defaultBuildInOverlayLegendDataModelBuilders == null)
            {
                __defaultBuildInOverlayLegendDataModelBuilders = new _BuildInOverlayLegendDataModelBuilderCollection(new List<IOverlayLegendDataModelBuilder> { new _OverlayColorLegendBuilder() }, _pluginType);
            }
            return __defaultBuildInOverlayLegendDataModelBuilders;
        }
        public _BuildInOverlayLegendDataModelBuilderCollection(List<IOverlayLegendDataModelBuilder> objects, string type):base(objects, type)
        {
        }
        /// <summary>
        /// Plugins that do not implement the builder interface map to null.
        /// </summary>
        protected override IOverlayLegendDataModelBuilder _convert(IPlugin plugin)
        {
            if (plugin is IOverlayLegendDataModelBuilder)
            {
                return (plugin as IOverlayLegendDataModelBuilder);
            }
            return null;
        }
        public ILegendDataModel _overlayLegendDataModel(IPlotDefinition plotDefinition, ILegendOptionPickPolicy legendOptionPickPolicy, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            ILegendDataModel result = null;
            foreach (var info in this._objects(options, pluginCollection))
            {
                result = info.item._buildOverlayLegendDataModel(plotDefinition, legendOptionPickPolicy);
                // Stops at the first builder that produces a model; if none does, or no builders
                // are yielded, the result stays null.
                if (result != null) break;
            }
            return result;
        }
    }
}
