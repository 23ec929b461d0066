/*
 * Keeps one lazily created, shared collection of plot colour policy builders registered under the
 * "PlotColorPolicy" plugin type, and asks them in turn for a colour policy for a plot view.
 * _defaultBuilders creates the instance under a lock, _convert filters plugins down to
 * IPlotColorPolicyBuilder, and _plotColorPolicy walks the entries from _objects, passing each
 * builder its own option.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInPlotColorPolicyBuilderCollection : _BuildInObjectCollection<IPlotColorPolicyBuilder>
    {
        private static _BuildInPlotColorPolicyBuilderCollection _builders;

        public const string _pluginType = "PlotColorPolicy";

        public static _BuildInPlotColorPolicyBuilderCollection _defaultBuilders()
        {
            // The null check sits inside the lock so that two threads calling at the same moment
            // cannot each create an instance.
            lock (typeof(_BuildInPlotColorPolicyBuilderCollection))
            {
                if (_builders == null)
                {
                    _builders = new _BuildInPlotColorPolicyBuilderCollection(new List<IPlotColorPolicyBuilder>(), _pluginType);
                }
            }
            return _builders;
        }

        public _BuildInPlotColorPolicyBuilderCollection(List<IPlotColorPolicyBuilder> objects, string type) : base(objects, type)
        {
        }

        protected override IPlotColorPolicyBuilder _convert(IPlugin plugin)
        {
            // Plugins of any other kind map to null.
            if (plugin is IPlotColorPolicyBuilder)
            {
                return plugin as IPlotColorPolicyBuilder;
            }
            return null;
        }

        public IPlotColorPolicy _plotColorPolicy(IPlotView plotView, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            IPlotColorPolicy plotColorPolicy = null;
            foreach (var item in _objects(pluginOptions, pluginCollection))
            {
                plotColorPolicy = item.item._buildPlotColorPolicy(plotView, item.option);
                // The first non-null result wins; if no builders exist or all return null, the
                // method returns null.
                if (plotColorPolicy != null)
                {
                    break;
                }
            }
            return plotColorPolicy;
        }
    }
}
