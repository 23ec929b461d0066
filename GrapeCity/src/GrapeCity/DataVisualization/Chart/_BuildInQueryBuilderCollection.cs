/*
 * Keeps one shared, lazily created registry of query builders and asks them to turn a set of data
 * slices into a query. The shared instance starts with an empty list and the "Query" plugin type.
 * A query lookup walks the builders that the base class's _objects yields for the given options
 * and plugin collection. It returns the first query that a builder produces.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInQueryBuilderCollection : _BuildInObjectCollection<IQueryBuilder>
    {
        private static _BuildInQueryBuilderCollection _defaultBuildInObjectCollection;

        public const string _pluginType = "Query";

        /// <summary>
        /// The Synchronized attribute locks the whole method on the type, so concurrent first
        /// callers cannot create two instances and all callers receive the same one.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInQueryBuilderCollection _defaultBuildInQueryBuilders()
        {
            if (_BuildInQueryBuilderCollection._defaultBuildInObjectCollection == null)
            {
                _BuildInQueryBuilderCollection._defaultBuildInObjectCollection = new _BuildInQueryBuilderCollection(new List<IQueryBuilder>(), _pluginType);
            }
            return _BuildInQueryBuilderCollection._defaultBuildInObjectCollection;
        }

        public _BuildInQueryBuilderCollection(List<IQueryBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// A plugin that does not implement IQueryBuilder maps to null.
        /// </summary>
        protected override IQueryBuilder _convert(IPlugin plugin)
        {
            if (plugin is IQueryBuilder)
            {
                return plugin as IQueryBuilder;
            }
            return null;
        }

        /// <summary>
        /// Builders are tried in the order _objects returns them, and the first non-null query
        /// wins. If there are no builders, or every builder returns null, the result is null.
        /// </summary>
        public IQuery _dataSlicesQuery(IDataSlices dataSlices, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            foreach (_BuildInObjectInfo<IQueryBuilder> info in this._objects(options, pluginCollection))
            {
                IQuery dataSlicesQuery = info.item._buildQuery(dataSlices);
                if (dataSlicesQuery != null)
                {
                    return dataSlicesQuery;
                }
            }

            return null;
        }
    }
}
