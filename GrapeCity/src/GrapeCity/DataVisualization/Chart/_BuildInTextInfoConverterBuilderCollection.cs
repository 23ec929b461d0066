/*
 * Picks a text info converter from registered builders, falling back to the shared built-in
 * converter. The lazily created default collection starts with no builders, so only builders that
 * the base _objects call yields for the given plugin options and collection can change the result.
 * Each builder is asked with its own option, and the first non-null converter is used.
 */
namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    
    
    public class _BuildInTextInfoConverterBuilderCollection : _BuildInObjectCollection<ITextInfoConverterBuilder> {
        private static _BuildInTextInfoConverterBuilderCollection defaultInstance = null;
        
        public const string _pluginType = "TextInfoConverterBuilder";
        
        /// <summary>
        /// The type-level lock makes the lazy creation of the shared collection happen only once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInTextInfoConverterBuilderCollection _defaultBuildInTextInfoConverterBuilders() {
            if ((_BuildInTextInfoConverterBuilderCollection.defaultInstance == null)) {
                // The built-in list is empty, so with no plugin builders the loop below does not
                // run and the built-in converter is returned.
                _BuildInTextInfoConverterBuilderCollection.defaultInstance = new _BuildInTextInfoConverterBuilderCollection(new System.Collections.Generic.List<ITextInfoConverterBuilder>() {}, _BuildInTextInfoConverterBuilderCollection._pluginType);
            }
            return _BuildInTextInfoConverterBuilderCollection.defaultInstance;
        }
        
        public _BuildInTextInfoConverterBuilderCollection(System.Collections.Generic.List<ITextInfoConverterBuilder> objects, string type) : 
                base(objects, type) {
        }
        
        /// <summary>
        /// Plugins of another kind convert to null instead of throwing.
        /// </summary>
        protected override ITextInfoConverterBuilder _convert(IPlugin plugin) {
            if ((plugin is ITextInfoConverterBuilder)) {
                return (plugin as ITextInfoConverterBuilder);
            }
            return null;
        }
        
        public ITextInfoConverter _textInfoConverter(System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null) {
            ITextInfoConverter instance = null;
            System.Collections.Generic.List<_BuildInObjectInfo<ITextInfoConverterBuilder>>.Enumerator objectbuilder = this._objects(pluginOptions, pluginCollection).GetEnumerator();
            while (objectbuilder.MoveNext()) {
                _BuildInObjectInfo<ITextInfoConverterBuilder> builderInfo = objectbuilder.Current;
                // Each builder is passed the option stored with its entry, and the first converter
                // it returns ends the search.
                instance = builderInfo.item._build(builderInfo.option);
                if ((instance != null)) {
                    return instance;
                }
            }
            // The fallback is the shared built-in converter, so this method does not return null.
            return _BuildInTextInfoConverter._buildInTextInfoConverter();
        }
    }
}
