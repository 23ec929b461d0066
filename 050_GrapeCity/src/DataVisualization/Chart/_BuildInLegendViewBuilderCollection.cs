/*
 * Picks the legend view for a plot area by trying the builders resolved from plugin options in
 * turn. The first one to return a non-null view wins, and the caller-supplied default builder
 * covers the case where none do. One shared instance is created lazily, starting with an empty
 * builder list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInLegendViewBuilderCollection : _BuildInObjectCollection<ILegendViewBuilder>
    {
        private static _BuildInLegendViewBuilderCollection _defaultBuildInLegendViewBuildersField;

        /// <summary>
        /// The Synchronized attribute makes the null check and the creation happen as one step, so
        /// concurrent first callers all receive the same instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInLegendViewBuilderCollection _defaultBuildInLegendViewBuilders()
        {
            if (_defaultBuildInLegendViewBuildersField == null)
            {
                _defaultBuildInLegendViewBuildersField = new _BuildInLegendViewBuilderCollection(new List<ILegendViewBuilder>(), _pluginType);
            }
            return _defaultBuildInLegendViewBuildersField;
        }

        public const string _pluginType = "LegendViewBuilder";

        public _BuildInLegendViewBuilderCollection(List<ILegendViewBuilder> objects, string type) : base(objects, type) { }

        protected override ILegendViewBuilder _convert(IPlugin plugin) => plugin as ILegendViewBuilder;

        public ILegendView _legendView(IPlotAreaView plotAreaView, ILegendDataModel legendDataModel, ILegendViewBuilder defaultLegendViewBuilder, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            ILegendView result = null;
            // The order that _objects returns sets the priority, and a builder that returns null
            // hands over to the next one.
            foreach (var item in _objects(pluginOptions, pluginCollection)) {
                result = item.item._buildLegendView(plotAreaView, legendDataModel);
                if (result != null) {
                    break;
                }
            }
            // The default is used when every builder returns null or none are resolved, so
            // defaultLegendViewBuilder must not be null in that case.
            return result != null ? result : defaultLegendViewBuilder._buildLegendView(plotAreaView, legendDataModel);
        }
    }
}
