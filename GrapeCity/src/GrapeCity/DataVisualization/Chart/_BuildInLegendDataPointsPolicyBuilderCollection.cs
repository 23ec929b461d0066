/*
 * Lazily creates one shared, process-wide collection of legend data-points policy builders and
 * turns a legend data model into a policy. The static accessor builds the single instance with an
 * empty builder list on first use. `_dataPointsPolicy` asks each builder that the base class's
 * `_objects` yields for the given plugin options and plugin collection, in that order. It returns
 * the first non-null policy, or the shared default policy when no builder produces one.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInLegendDataPointsPolicyBuilderCollection : _BuildInObjectCollection<ILegendDataPointsPolicyBuilder>
    {
        private static _BuildInLegendDataPointsPolicyBuilderCollection _buildInLegendDataPointsPolicyBuilders;
        public const string _pluginType = "Compatible";
        /// <summary>
        /// On a static method, Synchronized locks on the type, so concurrent first calls cannot
        /// each create a separate instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInLegendDataPointsPolicyBuilderCollection _defaultBuildInLegendDataPointsPolicyBuilders()
        {
            if (_buildInLegendDataPointsPolicyBuilders == null)
            {
                _buildInLegendDataPointsPolicyBuilders = new _BuildInLegendDataPointsPolicyBuilderCollection(new List<ILegendDataPointsPolicyBuilder>(), _pluginType);
            }

            return _buildInLegendDataPointsPolicyBuilders;
        }
        public _BuildInLegendDataPointsPolicyBuilderCollection(List<ILegendDataPointsPolicyBuilder> extractors, string pluginType) : base(extractors, pluginType) { }
        /// <summary>
        /// Plugins that do not implement `ILegendDataPointsPolicyBuilder` map to null rather than
        /// throwing.
        /// </summary>
        protected override ILegendDataPointsPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is ILegendDataPointsPolicyBuilder)
            {
                return (ILegendDataPointsPolicyBuilder)plugin;
            }
            return null;
        }
        public ILegendDataPointsPolicy _dataPointsPolicy(ILegendDataModel legendDataModel, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            ILegendDataPointsPolicy legendDataPointsPolicy = default;
            // The order of the yielded builders sets precedence: the first builder that returns a
            // non-null policy wins, and later builders are never asked.
            foreach (var i in _objects(pluginOptions, pluginCollection))
            {
                legendDataPointsPolicy = i.item._buildDataPointsPolicy(legendDataModel);
                if (legendDataPointsPolicy != null)
                {
                    return legendDataPointsPolicy;
                }
            }
            // Reached when no builders are yielded or every builder returns null, so callers never
            // receive null from this method.
            return _DefaultLegendDataPointsPolicy._legendDataPointsPolicy;
        }
    }
}
