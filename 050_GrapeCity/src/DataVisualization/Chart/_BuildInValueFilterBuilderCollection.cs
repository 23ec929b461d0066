/*
 * Turns value-filter plugin options into a single IFilter. A lazily created default instance holds
 * one _ExcludeNullsFilter under the "ValueFilter" plugin type. _filter takes the candidate items
 * that the base _objects method yields for the given options and plugin collection, builds each
 * one in turn, and returns the first filter that is not null. _convert narrows a plugin to
 * IFilterBuilder.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInValueFilterBuilderCollection : _BuildInObjectCollection<IFilterBuilder>
    {
        /// <summary>
        /// plugin type
        /// </summary>
        public const string _pluginType = "ValueFilter";

        private static _BuildInValueFilterBuilderCollection _defaultCollection;

        /// <summary>
        /// Synchronized makes the static method lock on the type, so only one default collection is
        /// ever assigned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInValueFilterBuilderCollection _defaultBuildInFilterBuilders()
        {
            if (_defaultCollection == null)
            {
                _defaultCollection = new _BuildInValueFilterBuilderCollection(new List<IFilterBuilder>()
                {
                    new _ExcludeNullsFilter()
                }, _pluginType);
            }
            return _defaultCollection;
        }

        /// <summary>
        /// a filter collection
        /// </summary>
        public _BuildInValueFilterBuilderCollection(List<IFilterBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Any plugin that is not an IFilterBuilder gives null.
        /// </summary>
        protected override IFilterBuilder _convert(IPlugin plugin)
        {
            if (plugin is IFilterBuilder)
            {
                return plugin as IFilterBuilder;
            }
            return null;
        }

        /// <summary>
        /// Returns the first non-null filter. An empty sequence, or builds that all return null,
        /// throw RuntimeError with ErrorCode.Unknown.
        /// </summary>
        public IFilter _filter(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            foreach (var objectInfo in _objects(pluginOptions, pluginCollection))
            {
                IFilter newFilter = objectInfo.item.build();
                if (newFilter != null)
                {
                    return newFilter;
                }
            }
            throw new RuntimeError(ErrorCode.Unknown);
        }
    }
}
