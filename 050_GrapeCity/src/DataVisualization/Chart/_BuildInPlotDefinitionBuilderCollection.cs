/*
 * Keeps one lazily created, shared collection of plot definition builders registered under the
 * "Plot" plugin type, and asks them in order for a plot definition. _buildInPlotDefinitionBuilders
 * creates the instance under a lock on the type, _convert keeps only IPlotDefinitionBuilder
 * plugins, and _plotDefinition passes each builder the layout, plot option and coordinate systems
 * until one produces a definition.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInPlotDefinitionBuilderCollection : _BuildInObjectCollection<IPlotDefinitionBuilder>
    {
        private static _BuildInPlotDefinitionBuilderCollection _buildInPlotDefinitionBuilderCollection;

        public const string _pluginType = "Plot";

        public static _BuildInPlotDefinitionBuilderCollection _buildInPlotDefinitionBuilders()
        {
            // The check and the creation both happen inside the lock, so concurrent first calls
            // share a single instance.
            lock (typeof(_BuildInPlotDefinitionBuilderCollection))
            {
                if (_buildInPlotDefinitionBuilderCollection == null)
                {
                    _buildInPlotDefinitionBuilderCollection = new _BuildInPlotDefinitionBuilderCollection(new List<IPlotDefinitionBuilder>(), _pluginType);
                }
            }
            return _buildInPlotDefinitionBuilderCollection;
        }

        public _BuildInPlotDefinitionBuilderCollection(List<IPlotDefinitionBuilder> objects, string type) : base(objects, type)
        {
        }

        protected override IPlotDefinitionBuilder _convert(IPlugin plugin)
        {
            // Plugins that are not plot definition builders map to null.
            if (plugin is IPlotDefinitionBuilder)
            {
                return plugin as IPlotDefinitionBuilder;
            }
            return null;
        }

        public IPlotDefinition _plotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, List<ICoordinateSystemDefinition> coordinateSystemDefinitions, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            IPlotDefinition plotDefinition = null;
            foreach (var plotDefinitionBuilder in _objects(pluginOptions, pluginCollection))
            {
                // The coordinate system definitions are wrapped in a new _ReadonlyList on every
                // pass, so each builder gets its own wrapper.
                plotDefinition = plotDefinitionBuilder.item._buildPlotDefinition(layoutDefinition, option, new _ReadonlyList<ICoordinateSystemDefinition>(coordinateSystemDefinitions));
                // Stops at the first builder that returns a definition; with no builders, or only
                // null results, null is returned.
                if (plotDefinition != null)
                {
                    break;
                }
            }
            return plotDefinition;
        }
    }
}
