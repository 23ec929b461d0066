/*
 * Builds a template segment from an expression string and a format by offering them to template
 * segment builders in turn. A lazily created shared default lists the token builder and then the
 * Excel builder, tagged with the plugin type string. _templateSegment asks each builder that the
 * base _objects call yields for the given plugin options and collection. The first non-null
 * segment is returned, and an empty literal segment is the fallback.
 */
namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    
    
    public class _BuildInTemplateSegmentBuilderCollection : _BuildInObjectCollection<ITemplateSegmentBuilder> {
        private static _BuildInTemplateSegmentBuilderCollection defaultInstance = null;
        
        public const string _pluginType = "TemplateSegmentBuilder";
        
        /// <summary>
        /// Synchronized on a static method locks on the type, so two threads calling at once cannot
        /// each create a separate default instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInTemplateSegmentBuilderCollection _defaultBuildInTemplateSegmentBuilders() {
            if ((_BuildInTemplateSegmentBuilderCollection.defaultInstance == null)) {
                _BuildInTemplateSegmentBuilderCollection.defaultInstance = new _BuildInTemplateSegmentBuilderCollection(new System.Collections.Generic.List<ITemplateSegmentBuilder>() {
                        ((ITemplateSegmentBuilder)(_TokenTemplateSegmentBuilder._defaultTemplateSegmentBuilder())),
                        ((ITemplateSegmentBuilder)(_ExcelTemplateSegmentBuilder._defaultTemplateSegmentBuilder()))}, _BuildInTemplateSegmentBuilderCollection._pluginType);
            }
            return _BuildInTemplateSegmentBuilderCollection.defaultInstance;
        }
        
        public _BuildInTemplateSegmentBuilderCollection(System.Collections.Generic.List<ITemplateSegmentBuilder> objects, string type) : 
                base(objects, type) {
        }
        
        /// <summary>
        /// A plugin that does not implement ITemplateSegmentBuilder turns into null instead of
        /// causing a cast exception.
        /// </summary>
        protected override ITemplateSegmentBuilder _convert(IPlugin plugin) {
            if ((plugin is ITemplateSegmentBuilder)) {
                return (plugin as ITemplateSegmentBuilder);
            }
            return null;
        }
        
        public ITemplateSegment _templateSegment(string segmentExpression, string format, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null) {
            ITemplateSegment instance = null;
            System.Collections.Generic.List<_BuildInObjectInfo<ITemplateSegmentBuilder>>.Enumerator objectbuilder = this._objects(pluginOptions, pluginCollection).GetEnumerator();
            while (objectbuilder.MoveNext()) {
                _BuildInObjectInfo<ITemplateSegmentBuilder> builderInfo = objectbuilder.Current;
                // The first builder that returns a segment wins, and later builders are not asked,
                // so the order of the list decides which builder claims the expression.
                instance = builderInfo.item.buildTemplateSegment(segmentExpression, format);
                if ((instance != null)) {
                    return instance;
                }
            }
            // When the list is empty or every builder declines, callers get an empty literal
            // segment rather than null.
            return new _LiteralTemplateSegment("");
        }
    }
}
