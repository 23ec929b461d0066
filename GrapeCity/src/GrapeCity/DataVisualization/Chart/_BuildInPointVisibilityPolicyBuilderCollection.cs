/*
 * Resolves the point visibility policy for a plot view from a single shared collection of builder
 * plugins registered under the "PointVisibilityPolicy" type. pointVisibilityPolicy asks each
 * builder that the base _objects method yields for the current plugin options, in turn, and
 * returns the first non-null policy built from the plot view.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInPointVisibilityPolicyBuilderCollection : _BuildInObjectCollection<IPointVisibilityPolicyBuilder>
    {
        #region buildins
        #region  singleton
        private static _BuildInPointVisibilityPolicyBuilderCollection _instance;
        #endregion

        public const string _pluginType = "PointVisibilityPolicy";

        /// <summary>
        /// The lock on the type keeps two threads from each creating an instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInPointVisibilityPolicyBuilderCollection _buildInPointVisibilityPolicyBuilders()
        {
            if (_instance == null)
            {
                _instance = new _BuildInPointVisibilityPolicyBuilderCollection(new List<IPointVisibilityPolicyBuilder>(), _pluginType);
            }
            return _instance;
        }

        public _BuildInPointVisibilityPolicyBuilderCollection(List<IPointVisibilityPolicyBuilder> objects, string type)
            :
            base(objects, type)
        { }
        #endregion

        #region  override
        /// <summary>
        /// A plugin that does not match comes back as null instead of raising an exception.
        /// </summary>
        protected override IPointVisibilityPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is IPointVisibilityPolicyBuilder)
            {
                return plugin as IPointVisibilityPolicyBuilder;
            }
            else
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// There is no default here, unlike the hover lookup: callers receive null when nothing is
        /// yielded or every builder returns null.
        /// </summary>
        public IPointVisibilityPolicy pointVisibilityPolicy(IPlotView plotView, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            IPointVisibilityPolicy plugin = null;
            foreach (_BuildInObjectInfo<IPointVisibilityPolicyBuilder> i in _objects(pluginOptions, pluginCollection))
            {
                plugin = i.item._buildPointVisibilityPolicy(plotView);
                if (plugin == null)
                {
                    continue;
                }
                else
                {
                    return plugin;
                }
            }
            return null;
        }
    }
}
