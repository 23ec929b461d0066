/*
 * Keeps one shared collection of data source transform plugins and runs them over a chart's data
 * sources. The shared instance is created lazily on first request, starting from an empty list and
 * the "DataSourceTransform" plugin type. Converting a plugin keeps it only if it implements
 * IDataSourceTransform. A transform pass resolves the active transforms from the plugin options
 * and collection, then applies each of them to the dictionary once per transform option.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using System.IO.Compression;
using System.Text.Json;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInDataSourceTransformCollection : _BuildInObjectCollection<IDataSourceTransform>
    {
        #region built-in dataSourceTransforms
        private static _BuildInDataSourceTransformCollection _dataSourceTransforms;


        public const string _pluginType = "DataSourceTransform";

        /// <summary>
        /// Synchronized on the type, so concurrent first calls cannot create two instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInDataSourceTransformCollection _defaultBuildInDataSourceTransforms()
        {
            if (_dataSourceTransforms == null)
            {
                _dataSourceTransforms = new _BuildInDataSourceTransformCollection(new List<IDataSourceTransform>());

            }

            return _dataSourceTransforms;
        }

        private _BuildInDataSourceTransformCollection(List<IDataSourceTransform> a) : base(a, _pluginType)
        {

        }

        protected override IDataSourceTransform _convert(IPlugin plugin)
        {
            if (plugin is IDataSourceTransform)
                return plugin as IDataSourceTransform;

            return null;
        }

        #endregion

        public void _transformDataSources(IDataSourceDictionary dataSourceDictionary,
            List<ITransformOption> options,
            List<IConfigPluginOption> pluginOptions,
            PluginCollection pluginCollection = null)
        {
            List<IDataSource> dataSources = dataSourceDictionary._dataSources;

            if (dataSources == null)
                return;

            // With a null or empty data source list, no transforms are resolved or run.
            if (dataSources.Count > 0)
            {
                var m = _objects(pluginOptions, pluginCollection);

                // Options form the outer loop. With options A and B and transforms T1 and T2, the
                // calls run T1(A), T2(A), T1(B), T2(B), each on the same dictionary.
                foreach (var a in options)
                {
                    foreach (var b in m)
                    {
                        b.item.transform(dataSourceDictionary, a, pluginCollection);
                    }
                }
            }

            return;
        }
    }
}
