/*
 * Holds one lazily created, shared collection of overlay trendline expression plugins and asks
 * them in turn to build the label view for a trendline's expressions. The first plugin that
 * returns a non-null view wins, and if none does, the caller gets null.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInOverlayTrendlineExpressionPluginCollection : _BuildInObjectCollection<IOverlayTrendlineExpressionPlugin>
    {
        static _BuildInOverlayTrendlineExpressionPluginCollection _instance;

        public const string _pluginType = "OverlayTrendlineExpression";

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls create only
        /// one shared instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInOverlayTrendlineExpressionPluginCollection _defaultBuildInOverlayTrendlineExpressionPlugins()
        {
            if (_instance == null)
            {
                _instance = new _BuildInOverlayTrendlineExpressionPluginCollection(new List<IOverlayTrendlineExpressionPlugin>(), _pluginType);
            }
            return _instance;
        }

        public _BuildInOverlayTrendlineExpressionPluginCollection(List<IOverlayTrendlineExpressionPlugin> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Plugins that do not implement the trendline expression interface map to null instead of
        /// throwing.
        /// </summary>
        protected override IOverlayTrendlineExpressionPlugin _convert(IPlugin plugin)
        {
            if (plugin is IOverlayTrendlineExpressionPlugin)
            {
                return plugin as IOverlayTrendlineExpressionPlugin;
            }
            return null;
        }

        /// <summary>
        /// Plugins are asked in the order yielded for the given options and collection, and later
        /// plugins are not called once one returns a view.
        /// </summary>
        public IExpressionsLabelView _overlayTrendlineExpression(ITrendlineCartesianOverlayItemView ownerView, List<Expression> expressions, ITrendlineTextOption overlayTrendlineTextOption, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            IExpressionsLabelView r = null;
            foreach (var item in _objects(pluginOptions, pluginCollection))
            {
                r = item.item.buildTrendlineExpression(ownerView, expressions, overlayTrendlineTextOption);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }
    }
}
