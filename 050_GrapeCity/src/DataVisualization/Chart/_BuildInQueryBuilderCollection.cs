/*
 * Keeps one shared collection of query-building plugins and asks them, in turn, for a query over a
 * set of data slices. The static accessor creates the shared instance the first time it is called,
 * with an empty list and the "Query" plugin type. `_convert` keeps only plugins that implement
 * `IQueryBuilder`. `_dataSlicesQuery` returns the first non-null query built by the items that the
 * base class yields for the given options.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInQueryBuilderCollection : _BuildInObjectCollection<IQueryBuilder>
    {
        private static _BuildInQueryBuilderCollection? defaultInstance;

        public const string _pluginType = "Query";

        /// <summary>
        /// On a static method, Synchronized locks on the type, so concurrent first calls still
        /// create only one instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInQueryBuilderCollection _defaultBuildInQueryBuilders()
        {
            if (defaultInstance == null)
            {
                defaultInstance = new _BuildInQueryBuilderCollection(new List<IQueryBuilder>(), _pluginType);
            }

            return defaultInstance;
        }

        public _BuildInQueryBuilderCollection(List<IQueryBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// A null plugin, or one of any other type, yields null.
        /// </summary>
        protected override IQueryBuilder? _convert(IPlugin? plugin)
        {
            if (plugin is IQueryBuilder)
            {
                return plugin as IQueryBuilder;
            }
            else
            {
                return null;
            }
        }

        public IQuery? _dataSlicesQuery(IDataSlices dataSlices, List<IConfigPluginOption>? options, PluginCollection? pluginCollection = null)
        {
            IQuery? query = null;
            foreach (var item in _objects(options, pluginCollection))
            {
                query = item.item._buildQuery(dataSlices);
                // Stops at the first builder that returns a query; returns null if none does or
                // none is yielded.
                if (query != null) break;
            }

            return query;
        }
    }
}
