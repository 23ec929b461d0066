/*
 * Keeps one lazily created, shared collection of sunburst plot-view layout builders, seeded with
 * the default builder under the "SunburstPlotViewLayout" plugin type, and uses it to pick a layout
 * for a plot view. _convert admits only plugins that implement the builder interface.
 * _sunburstPlotViewLayout asks each builder in turn, with its matching option, and keeps the first
 * layout that is not null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInSunburstPlotViewLayoutBuilderCollection : _BuildInObjectCollection<ISunburstPlotViewLayoutBuilder>
    {
        static _BuildInSunburstPlotViewLayoutBuilderCollection _defaultCollection;

        public const string _pluginType = "SunburstPlotViewLayout";

        public static _BuildInSunburstPlotViewLayoutBuilderCollection _defaultBuildInSunburstPlotViewLayoutBuilderCollection()
        {
            // Locking on the type means concurrent first calls create only one default collection,
            // and every caller gets that same instance.
            lock (typeof(_BuildInSunburstPlotViewLayoutBuilderCollection))
            {
                if (_defaultCollection == null)
                {
                    _defaultCollection = new _BuildInSunburstPlotViewLayoutBuilderCollection(new List<ISunburstPlotViewLayoutBuilder>()
                        {
                            new _DefaultSunburstPlotViewLayoutBuilder()
                        }, _pluginType);
                }
                return _defaultCollection;
            }
        }

        public _BuildInSunburstPlotViewLayoutBuilderCollection(List<ISunburstPlotViewLayoutBuilder> objects, string type) : base(objects, type) { }

        protected override ISunburstPlotViewLayoutBuilder _convert(IPlugin plugin)
        {
            if (plugin is ISunburstPlotViewLayoutBuilder)
            {
                return plugin as ISunburstPlotViewLayoutBuilder;
            }
            else
            {
                return null;
            }

        }

        public ISunburstPlotViewLayout _sunburstPlotViewLayout(ISunburstPlotView plotView, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            ISunburstPlotViewLayout plotViewLayout = null;
            // The order that _objects yields sets priority: a later builder is never asked once an
            // earlier one returns a layout.
            foreach (var pb in _objects(options, pluginCollection))
            {
                plotViewLayout = pb.item._buildPlotViewLayout(plotView, pb.option);
                if (plotViewLayout != null)
                {
                    break;
                }
            }

            // This is reached when no builder is yielded or every builder returns null, for
            // example when the plot view is null and only the default builder is present.
            if (plotViewLayout == null)
            {
                throw new AssertError(ErrorCode.AssertPrompt);
            }

            return plotViewLayout;
        }
    }
}
