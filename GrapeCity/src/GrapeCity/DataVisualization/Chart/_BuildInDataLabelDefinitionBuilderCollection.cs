/*
 * Holds one shared, lazily created collection of data label definition builders, registered under
 * the "DataLabelPlugin" plugin type. Callers pass plugin options and an optional plugin
 * collection, and the inherited `_objects` call supplies the matching builder and option pairs.
 * Each builder is then asked to build a definition for a plot. The single-label path keeps the
 * first definition that is not null. The two overlay paths collect many definitions but keep only
 * the first one found for each data label scope.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInDataLabelDefinitionBuilderCollection : _BuildInObjectCollection<IDataLabelDefinitionBuilder>
    {
        /// <summary>
        /// Starts as null and is filled on the first `_builders()` call; that instance is returned
        /// from then on.
        /// </summary>
        private static _BuildInDataLabelDefinitionBuilderCollection _builders_cache;
        public const string _pluginType = "DataLabelPlugin";
        /// <summary>
        /// On a static method, Synchronized locks on the type, so concurrent first calls cannot
        /// create two caches.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInDataLabelDefinitionBuilderCollection _builders()
        {
            {
                if (_builders_cache == null)
                {
                    _builders_cache = new _BuildInDataLabelDefinitionBuilderCollection(new List<IDataLabelDefinitionBuilder>(),_pluginType);
                }
                return _BuildInDataLabelDefinitionBuilderCollection._builders_cache;
            }
        }
        public _BuildInDataLabelDefinitionBuilderCollection(List<IDataLabelDefinitionBuilder> objects,string type) : base(objects,type)
        {
        }

        /// <summary>
        /// Plugins that do not implement `IDataLabelDefinitionBuilder` give null instead of
        /// throwing.
        /// </summary>
        protected override IDataLabelDefinitionBuilder _convert(IPlugin plugin)
        {
            if (plugin is IDataLabelDefinitionBuilder)
            {
                return (plugin as IDataLabelDefinitionBuilder);
            }
            return null;
        }
        /// <summary>
        /// Builder order decides the result: the first builder returning a non-null definition
        /// wins, and later builders are not called. If none matches, the result is null.
        /// </summary>
        public IDataLabelDefinition _dataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            {
                IDataLabelDefinition result = null;
                foreach (var objectItem in this._objects(pluginOptions, pluginCollection))
                {
                    var item = objectItem.item._buildDataLabelDefinition(plotDefinition, option, objectItem.option);
                    if (item != null)
                    {
                        // Stopping here keeps the earliest match and skips building the rest.
                        result = item;
                        break;
                    }
                }
                {
                    return result;
                }
            }
        }
        /// <summary>
        /// Builds at most one overlay definition per scope from builders that answer the "IPlugin"
        /// interface query. No text option is passed.
        /// </summary>
        public List<IDataLabelDefinition> _dataLabelOverlayDefinitionsByPlugin(IPlotDefinition plotDefinition, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            {
                List<IDataLabelDefinition> result = new List<IDataLabelDefinition>();
                var keys = new List<string>();
                foreach (var objectItem in this._objects(pluginOptions, pluginCollection))
                {
                    // A builder that does not answer the "IPlugin" query is skipped.
                    if (objectItem.item.queryInterface("IPlugin") != null)
                    {
                        // Null text option: the builder works from its plugin option only.
                        var definition = objectItem.item._buildDataLabelDefinition(plotDefinition, null, objectItem.option);
                        if (definition != null)
                        {
                            var key = definition._getDataLabelOption().scope;
                            // Deduplicates by scope. For example, if builders A and B both yield
                            // scope "series", only A's definition is kept, because A came first.
                            if (keys.indexOf(key) == -1)
                            {
                                result.push(definition);
                                keys.push(key);
                            }
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Every builder is tried against every text option, with the builder as the outer loop.
        /// The scope keys are shared across all pairs, so a scope found by an earlier builder
        /// blocks any later pair with that scope.
        /// </summary>
        public List<IDataLabelDefinition> _dataLabelOverlayDefinitionsByText(IPlotDefinition plotDefinition, List<IPlotConfigTextOption> textOptions, PluginCollection pluginCollection = null)
        {
            {
                List<IDataLabelDefinition> result = new List<IDataLabelDefinition>();
                var keys = new List<string>();
                // Passes no plugin options, so the builders come only from what `_objects` gives
                // for null options and the collection.
                foreach (var objectItem in this._objects(null, pluginCollection))
                {
                    foreach (var textOption in textOptions)
                    {
                        var definition = objectItem.item._buildDataLabelDefinition(plotDefinition, textOption, objectItem.option);
                        if (definition != null)
                        {
                            var key = definition._getDataLabelOption().scope;
                            if (keys.indexOf(key) == -1)
                            {
                                result.push(definition);
                                keys.push(key);
                            }
                        }
                    }
                }
                return result;
            }
        }
    }
}
