/*
 * Turns string-format plugin options into a single IStringFormatting. A lazily created default
 * instance holds one _StringFormatting under the "StringFormat" plugin type. _stringFormating
 * takes the candidate items that the base _objects method yields for the given options and plugin
 * collection, builds each one in turn, and returns the first result that is not null. _convert
 * narrows a plugin to IStringFormatBuilder.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInStringFormatBuilderCollection : _BuildInObjectCollection<IStringFormatBuilder>
    {
        /// <summary>
        /// plugin type
        /// </summary>
        public const string _pluginType = "StringFormat";

        private static _BuildInStringFormatBuilderCollection _defaultCollection;

        /// <summary>
        /// The lock taken on the type by Synchronized keeps concurrent first calls from building
        /// two default collections.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInStringFormatBuilderCollection _defaultBuildInstringFormatBuilders()
        {
            if (_defaultCollection == null)
            {
                _defaultCollection = new _BuildInStringFormatBuilderCollection(new List<IStringFormatBuilder>()
                {
                    new _StringFormatting()
                }, _pluginType);
            }
            return _defaultCollection;
        }

        public _BuildInStringFormatBuilderCollection(List<IStringFormatBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Any plugin that is not an IStringFormatBuilder gives null.
        /// </summary>
        protected override IStringFormatBuilder _convert(IPlugin plugin)
        {
            if (plugin is IStringFormatBuilder)
            {
                return plugin as IStringFormatBuilder;
            }
            return null;
        }

        /// <summary>
        /// Returns the first non-null formatting. If _objects yields no items, or every build
        /// returns null, it throws RuntimeError with ErrorCode.Unknown.
        /// </summary>
        public IStringFormatting _stringFormating(List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            foreach (var objectInfo in _objects(options, pluginCollection))
            {
                IStringFormatting newFormat = objectInfo.item.build();
                if (newFormat != null)
                {
                    return newFormat;
                }
            }
            throw new RuntimeError(ErrorCode.Unknown);
        }
    }
}
