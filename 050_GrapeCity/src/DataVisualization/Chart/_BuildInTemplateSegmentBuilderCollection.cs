/*
 * Keeps one shared, lazily created list of template segment builders and uses it to turn a segment
 * expression into a segment. The list starts with the token builder and then the Excel builder.
 * `_templateSegment` asks the builders that the base `_objects` yields for the given plugin
 * options and plugin collection, in that order. The first non-null segment wins, and an empty
 * literal segment is the fallback.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInTemplateSegmentBuilderCollection : _BuildInObjectCollection<ITemplateSegmentBuilder>
    {
        private static _BuildInTemplateSegmentBuilderCollection _instance;
        public const string _pluginType = "TemplateSegmentBuilder";

        /// <summary>
        /// Synchronized on a static method locks on the type, so callers racing on first use get
        /// the same instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInTemplateSegmentBuilderCollection _defaultBuildInTemplateSegmentBuilders()
        {
            if (_instance == null)
            {
                // List order is priority: the token builder is asked before the Excel builder.
                _instance = new _BuildInTemplateSegmentBuilderCollection(
                      new List<ITemplateSegmentBuilder>() {
                            _TokenTemplateSegmentBuilder._defaultTemplateSegmentBuilder(),
                            _ExcelTemplateSegmentBuilder._defaultTemplateSegmentBuilder(),

                      }, _pluginType);
            }

            return _instance;
        }

        public _BuildInTemplateSegmentBuilderCollection(
            List<ITemplateSegmentBuilder> objects,
            string type
            ) : base(objects, type)
        {
        }


        /// <summary>
        /// Only plugins that implement the builder interface are accepted. Any other plugin maps to
        /// null.
        /// </summary>
        protected override ITemplateSegmentBuilder _convert(IPlugin plugin)
        {
            if (plugin is ITemplateSegmentBuilder)
            {
                return plugin as ITemplateSegmentBuilder;
            }
            return null;
        }


        public ITemplateSegment _templateSegment(string segmentExpression, string format, List<IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null)
        {

            ITemplateSegment templateSegment = null;

            // Stops at the first builder that returns a segment, so builders later in the sequence
            // are never asked.
            foreach (var builder in this._objects(pluginOptions, pluginCollection))
            {
                var newTemplateSegment = builder.item.buildTemplateSegment(segmentExpression, format);
                if (newTemplateSegment != null)
                {
                    templateSegment = newTemplateSegment;
                    break;
                }
            }

            if (templateSegment != null)
            {
                return templateSegment;
            }

            // The result is never null. An unmatched expression yields an empty literal segment.
            return new _LiteralTemplateSegment("");
        }

    }
}
