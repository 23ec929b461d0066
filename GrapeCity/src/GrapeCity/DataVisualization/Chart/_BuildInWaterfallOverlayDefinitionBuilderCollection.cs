/*
 * Keeps one shared collection of waterfall overlay builders, seeded with the default builder, and
 * asks them for an overlay definition for a plot. _builders creates that instance on its first
 * call and returns the same one after that. _waterfall walks the builders that the base class's
 * _objects yields for the given plugin options and plugin collection, and the first non-null
 * definition wins. _convert keeps only plugins that implement the waterfall builder interface.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInWaterfallOverlayDefinitionBuilderCollection : _BuildInObjectCollection<IWaterfallOverlayDefinitionBuilder>
    {
        public const string _pluginType = "Waterfall";

        private static _BuildInWaterfallOverlayDefinitionBuilderCollection _instance;

        /// <summary>
        /// Synchronized on a static method locks on the type, so two threads making the first call
        /// cannot both create an instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInWaterfallOverlayDefinitionBuilderCollection _builders()
        {
            if (_instance == null)
            {
                _instance = new _BuildInWaterfallOverlayDefinitionBuilderCollection(
                    new List<IWaterfallOverlayDefinitionBuilder>()
                    {
                        new _DefaultWaterfallOverlayDefinitionBuilder(),
                    }, _pluginType);
            }

            return _instance;
        }
        public _BuildInWaterfallOverlayDefinitionBuilderCollection(List<IWaterfallOverlayDefinitionBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Any plugin that does not implement the waterfall builder interface converts to null.
        /// </summary>
        protected override IWaterfallOverlayDefinitionBuilder _convert(IPlugin plugin)
        {
            if (plugin is IWaterfallOverlayDefinitionBuilder)
            {
                return (plugin as IWaterfallOverlayDefinitionBuilder);
            }
            return null;
        }

        public IOverlayDefinition _waterfall(IPlotDefinition plotDefinition,
            List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            IOverlayDefinition ret = null;
            // Builder order decides the result: with two builders that both answer, only the first
            // one's definition is used.
            foreach (var item in this._objects(pluginOptions, pluginCollection))
            {
                ret = item.item._buildWaterfallOverlayDefinition(plotDefinition);
                if (ret != null)
                {
                    break;
                }
            }
            // Stays null when there are no builders or when every builder declines the plot.
            return ret;
        }
    }
}
