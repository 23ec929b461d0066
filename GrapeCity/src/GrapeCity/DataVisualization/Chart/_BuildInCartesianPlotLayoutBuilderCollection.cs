/*
 * Holds the built-in plot layout builders for Cartesian charts and picks one to build the layout
 * for a plot view. One shared instance is created lazily with the waterfall, bar and general
 * Cartesian builders, tagged with the "PlotLayout" plugin type. The base collection supplies the
 * candidate builders through _objects, with _convert filtering plugins to layout builders, and
 * _cartesianPlotLayout asks each candidate in turn until one returns a layout.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInCartesianPlotLayoutBuilderCollection : _BuildInObjectCollection<ICartesianPlotLayoutBuilder>
    {
        static _BuildInCartesianPlotLayoutBuilderCollection _defaultBuildInCartesianPlotLayoutBuilders= null;
        public const string _pluginType = "PlotLayout";

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls create only
        /// one shared instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInCartesianPlotLayoutBuilderCollection defaultBuildInCartesianPlotLayoutBuilders()
        {
            if (_defaultBuildInCartesianPlotLayoutBuilders == null)
            {
                _defaultBuildInCartesianPlotLayoutBuilders = new _BuildInCartesianPlotLayoutBuilderCollection(
                        new List<ICartesianPlotLayoutBuilder> {
                            new _WaterfallPlotLayout(),
                            new _BarPlotLayout(),
                            new _CartesianPlotLayout(),
                        }, _BuildInCartesianPlotLayoutBuilderCollection._pluginType);
            }

            return _defaultBuildInCartesianPlotLayoutBuilders;
        }

        public _BuildInCartesianPlotLayoutBuilderCollection(List<ICartesianPlotLayoutBuilder> objects, string type):
            base(objects, type)
        {

        }

        /// <summary>
        /// Plugins that do not implement ICartesianPlotLayoutBuilder become null here.
        /// </summary>
        protected override ICartesianPlotLayoutBuilder _convert(IPlugin plugin)
        {
            if (plugin is ICartesianPlotLayoutBuilder)
            {
                return plugin as ICartesianPlotLayoutBuilder;
            }

            return null;
        }

        public ICartesianPlotLayout _cartesianPlotLayout(
            ICartesianPlotView plotView,
            List<GrapeCity.DataVisualization.Options.IConfigPluginOption> options,
            PluginCollection pluginCollection=null)
        {
            ICartesianPlotLayout plotLayout = null;

            // The first builder to return a non-null layout wins. Later entries are still
            // enumerated but skipped, and null is returned if no builder produces a layout.
            foreach (_BuildInObjectInfo<ICartesianPlotLayoutBuilder> info in _objects(options, pluginCollection))
            {
                if (plotLayout != null)
                {
                    continue;
                }

                plotLayout= info.item.buildPlotLayout(plotView, options);
            }

            if (plotLayout == null)
            {
                return null;
            }

            return plotLayout;
        }
    }
}
