/*
 * Holds the built-in symbol definition builders and turns the plugins selected by the options into
 * symbol definitions. One shared collection is created lazily with an empty builder list and the
 * "Symbol" plugin type. Selection is done by the base collection's _objects, and _convert keeps
 * only plugins that are symbol definition builders.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using GrapeCity.DataVisualization.TypeScript;
    using module_Options = GrapeCity.DataVisualization.Options;

    public class _BuildinSymbolDefinitionBuilderCollection : GrapeCity.DataVisualization.Chart._BuildInObjectCollection<ISymbolDefinitionBuilder>
    {
        public const string _pluginType = "Symbol";
        /// <summary>
        /// Shared collection; stays null until _defaultBuildinSymbolDefinitionBuilders is first
        /// called.
        /// </summary>
        private static _BuildinSymbolDefinitionBuilderCollection _defaultInstance;

        /// <summary>
        /// The lock keeps concurrent first calls from creating more than one shared collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildinSymbolDefinitionBuilderCollection _defaultBuildinSymbolDefinitionBuilders()
        {
            if (_defaultInstance == null)
            {
                _defaultInstance = new _BuildinSymbolDefinitionBuilderCollection(new List<ISymbolDefinitionBuilder>(), _pluginType);
            }

            return _defaultInstance;
        }


        public _BuildinSymbolDefinitionBuilderCollection(List<ISymbolDefinitionBuilder> objects, string type)
            : base(objects, type)
        {
        }
        
        /// <summary>
        /// A type test, not a cast: plugins that are not symbol definition builders become null
        /// instead of throwing.
        /// </summary>
        protected override ISymbolDefinitionBuilder _convert(IPlugin plugin)
        {
            if (plugin is ISymbolDefinitionBuilder spb)
            {
                return spb;
            }

            return null;
        }

        /// <summary>
        /// Each builder that _objects yields is asked for one definition, and the definitions are
        /// kept in that same order. Builders that return null are dropped, so the result can be
        /// shorter than the builder set, or empty.
        /// </summary>
        public List<ISymbolDefinition> _symbolDefinitions(List<module_Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            var symbolDefinitions = new List<ISymbolDefinition>();
            foreach (var i in this._objects(pluginOptions, pluginCollection))
            {
                var symbolDefinition = i.item.buildSymbolDefinition();
                if (symbolDefinition != null)
                {
                    symbolDefinitions.push(symbolDefinition);
                }
            }

            return symbolDefinitions;
        }
    }
}
