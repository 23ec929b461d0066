/*
 * Collects symbol-definition builders and turns configured plugins into symbol definitions. The
 * shared instance starts with an empty builder list and plugin type "Symbol". The base class uses
 * _convert to keep only plugins that are builders. _symbolDefinitions asks each object from the
 * base _objects for a definition and keeps the non-null ones in that order.
 */
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildinSymbolDefinitionBuilderCollection : _BuildInObjectCollection<ISymbolDefinitionBuilder>
    {
        static _BuildinSymbolDefinitionBuilderCollection _instance;

        public const string _pluginType = "Symbol";

        /// <summary>
        /// Synchronized on the type, so racing first calls still share one instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildinSymbolDefinitionBuilderCollection _defaultBuildinSymbolDefinitionBuilders()
        {
            if (_BuildinSymbolDefinitionBuilderCollection._instance == null)
            {
                // Starts with an empty builder list and the "Symbol" plugin type.
                _instance = new _BuildinSymbolDefinitionBuilderCollection(new List<ISymbolDefinitionBuilder>(), _pluginType);
            }

            return _BuildinSymbolDefinitionBuilderCollection._instance;
        }

        public _BuildinSymbolDefinitionBuilderCollection(List<ISymbolDefinitionBuilder> objects, string type) : base(objects, type)
        {
        }

        protected override ISymbolDefinitionBuilder _convert(IPlugin plugin)
        {
            // Plugins that are not symbol-definition builders convert to null.
            if (plugin is ISymbolDefinitionBuilder)
            {
                return plugin as ISymbolDefinitionBuilder;
            }

            return default(ISymbolDefinitionBuilder);
        }

        /// <summary>
        /// pluginCollection defaults to null and is passed unchanged to _objects. The result can be
        /// shorter than the object list, or empty, because null definitions are dropped.
        /// </summary>
        public List<ISymbolDefinition> _symbolDefinitions(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = default(PluginCollection))
        {
            var result = new List<ISymbolDefinition>();
            foreach (var objectInfo in _objects(pluginOptions, pluginCollection))
            {
                var symbol = objectInfo.item.buildSymbolDefinition();
                if (symbol != null)
                {
                    result.push(symbol);
                }
            }

            return result;
        }
    }
}
