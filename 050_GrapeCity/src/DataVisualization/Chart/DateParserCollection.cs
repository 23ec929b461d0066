/*
 * Chooses a date parser for the chart, either one that a registered builder supplies or a fallback
 * built on _Globalize. One shared builder collection is created lazily and reused. A request for a
 * parser asks each builder in turn, and the first non-null parser wins. If no builder answers,
 * _BuildInDateParser is used.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInDateParserBuilderCollection : _BuildInObjectCollection<IDateParserBuilder>
    {
        /// <summary>
        /// Shared instance, created on the first call to _defaultBuildInDateParserBuilders and
        /// returned by every later call.
        /// </summary>
        private static _BuildInDateParserBuilderCollection innerDefaultBuildInDateParserBuilders;

        public const string _pluginType = "DateParser";
        public static _BuildInDateParserBuilderCollection _defaultBuildInDateParserBuilders()
        {
            // Locking on the type means two threads racing on the first call still end up with a
            // single shared instance.
            lock (typeof(_BuildInDateParserBuilderCollection))
            {
                if (_BuildInDateParserBuilderCollection.innerDefaultBuildInDateParserBuilders == null)
                {
                    // Starts with an empty builder list under the "DateParser" plugin type.
                    _BuildInDateParserBuilderCollection.innerDefaultBuildInDateParserBuilders = new _BuildInDateParserBuilderCollection(new List<IDateParserBuilder>(), _BuildInDateParserBuilderCollection._pluginType);
                }

                return _BuildInDateParserBuilderCollection.innerDefaultBuildInDateParserBuilders;
            }
        }

        public _BuildInDateParserBuilderCollection(List<IDateParserBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Plugins that are not date parser builders become null.
        /// </summary>
        protected override IDateParserBuilder _convert(IPlugin plugin)
        {
            if (plugin is IDateParserBuilder)
            {
                return plugin as IDateParserBuilder;
            }
            else
            {
                return null;
            }
        }

        public IDateParser _dateParser(string type, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            IDateParser parser = null;

            // Builders are asked in the order _objects yields them, so earlier builders take
            // precedence.
            foreach (var item in this._objects(options, pluginCollection))
            {
                parser = item.item.buildDateParser(type);

                if (parser != null)
                {
                    break;
                }
            }

            // The caller always gets a parser back, never null.
            if (parser == null)
            {
                return new _BuildInDateParser();
            }
            else
            {
                return parser;
            }
        }
    }

    public class _BuildInDateParser : IDateParser
    {
        public Date parse(string value, string format)
        {
            return _Globalize._parseDate(value, format);
        }
    }
}
