/*
 * Keeps one lazily created, shared collection of axis definition builders and asks them in turn
 * for an axis definition. The static accessor builds the single instance on its first call, with
 * an empty list and the type "Axis". _convert keeps only plugins that are axis definition
 * builders. _axisDefinition walks the builders that the base class yields for the given options
 * and the plot's plugin collection, and returns the first non-null result.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInAxisDefinitionBuilderCollection : _BuildInObjectCollection<IAxisDefinitionBuilder>
    {
        private static _BuildInAxisDefinitionBuilderCollection _defaultInstance;
        public const string _pluginType = "Axis";

        /// <summary>
        /// For a static method, Synchronized locks on the type, so two threads making the first
        /// call at once cannot create two instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInAxisDefinitionBuilderCollection _defaultBuildInAxisDefinitionBuilders()
        {
            if (_BuildInAxisDefinitionBuilderCollection._defaultInstance == null)
                _BuildInAxisDefinitionBuilderCollection._defaultInstance = new _BuildInAxisDefinitionBuilderCollection(new List<IAxisDefinitionBuilder>(), "Axis");
            return _BuildInAxisDefinitionBuilderCollection._defaultInstance;
        }

        public _BuildInAxisDefinitionBuilderCollection(List<IAxisDefinitionBuilder> objects, string type)
          : base(objects, type)
        {
        }

        protected override IAxisDefinitionBuilder _convert(IPlugin plugin)
        {
            // Plugins of any other kind give null instead of throwing.
            if (plugin is IAxisDefinitionBuilder)
                return plugin as IAxisDefinitionBuilder;
            return (IAxisDefinitionBuilder)null;
        }

        public IAxisDefinition _axisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption, List<IConfigPluginOption> options)
        {
            // The order of _objects decides priority, and later builders are not asked once one
            // answers.
            foreach (_BuildInObjectInfo<IAxisDefinitionBuilder> objectInfo in this._objects(options, plotDefinition._pluginCollection))
            {
                IAxisDefinition definition = objectInfo.item._buildAxisDefinition(coordinateSystemDefinition, plotDefinition, axisOption);
                if (definition != null)
                    return definition;
            }
            // Reached when the sequence is empty or every builder returned null.
            return null;
        }
    }
}
