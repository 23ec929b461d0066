/*
 * Keeps one shared collection of cartesian plot layout builders. The collection is built lazily
 * and seeded with waterfall, bar and general cartesian builders under the "PlotLayout" plugin
 * type. Callers ask it for a layout for a plot view. It tries each builder yielded by the base
 * collection's _objects until one returns a non-null layout.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInCartesianPlotLayoutBuilderCollection : _BuildInObjectCollection<ICartesianPlotLayoutBuilder>
    {
        static _BuildInCartesianPlotLayoutBuilderCollection __buildInCartesianPlotLayoutBuilders = null;

        public const string _pluginType = "PlotLayout";
        
        /// <summary>
        /// Synchronized locks the method so that concurrent first calls cannot each create a
        /// separate instance. Every later call returns the same stored object.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        static public _BuildInCartesianPlotLayoutBuilderCollection defaultBuildInCartesianPlotLayoutBuilders()
        {
            if (__buildInCartesianPlotLayoutBuilders == null)
            {
                // The waterfall and bar builders come before the general cartesian builder in this
                // list.
                __buildInCartesianPlotLayoutBuilders = new _BuildInCartesianPlotLayoutBuilderCollection(
                    new List<ICartesianPlotLayoutBuilder> { new _WaterfallPlotLayout(), new _BarPlotLayout(), new _CartesianPlotLayout() },
                    _pluginType
                );
            }

            return __buildInCartesianPlotLayoutBuilders;
        }

        public _BuildInCartesianPlotLayoutBuilderCollection(List<ICartesianPlotLayoutBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// A plugin that does not implement ICartesianPlotLayoutBuilder yields null instead of
        /// throwing.
        /// </summary>
        protected override ICartesianPlotLayoutBuilder _convert(IPlugin plugin)
        {
            if (plugin is ICartesianPlotLayoutBuilder)
            {
                return plugin as ICartesianPlotLayoutBuilder;
            }
            return null;
        }

        public ICartesianPlotLayout _cartesianPlotLayout(ICartesianPlotView plotView, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            ICartesianPlotLayout plotLayout = null;
            // The first match wins. The loop stops at the first builder whose layout is non-null,
            // and null is returned when no entry produces one.
            foreach (var builderInfo in _objects(options, pluginCollection))
            {
                plotLayout = builderInfo.item.buildPlotLayout(plotView, options);
                if (plotLayout != null)
                {
                    break;
                }
            }
            return plotLayout;
        }
    }
}
