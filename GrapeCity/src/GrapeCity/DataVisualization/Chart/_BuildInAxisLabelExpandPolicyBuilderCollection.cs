/*
 * Holds one shared, lazily created collection of axis label expand policy builders and uses it to
 * choose a policy for an axis view. The static accessor creates the shared collection once, with
 * no built-in builders. _axisLabelExpandPolicy asks each builder that the base _objects yields for
 * the given options and plugin collection, and stops at the first one that returns a policy.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInAxisLabelExpandPolicyBuilderCollection : _BuildInObjectCollection<IAxisLabelExpandPolicyBuilder>
    {
        private static _BuildInAxisLabelExpandPolicyBuilderCollection s_defaultBuildInAxisLabelExpandPolicyBuilders;
        public const string _pluginType = "AxisLabelExpandPolicy";

        /// <summary>
        /// On a static method, Synchronized locks on the type, so concurrent first calls still
        /// create only one shared instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInAxisLabelExpandPolicyBuilderCollection defaultBuildInAxisLabelExpandPolicyBuilders()
        {
            if (s_defaultBuildInAxisLabelExpandPolicyBuilders == null)
            {
                // The list starts empty, so any builders must come through what the base _objects
                // yields from options or plugins.
                s_defaultBuildInAxisLabelExpandPolicyBuilders = new _BuildInAxisLabelExpandPolicyBuilderCollection(new List<IAxisLabelExpandPolicyBuilder>(), _pluginType);
            }
            return s_defaultBuildInAxisLabelExpandPolicyBuilders;
        }
        public _BuildInAxisLabelExpandPolicyBuilderCollection(List<IAxisLabelExpandPolicyBuilder> objects, string type) : base(objects, type) {

        }

        protected override  IAxisLabelExpandPolicyBuilder _convert(IPlugin plugin)
        {
            // Returns null for any plugin that is not an expand policy builder.
            if (plugin is IAxisLabelExpandPolicyBuilder)
            {
                return plugin as IAxisLabelExpandPolicyBuilder;
            }
            return null;
        }

        public IAxisLabelExpandPolicy _axisLabelExpandPolicy(IAxisView axisView, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            // The order of enumeration decides which builder wins. The method returns null when no
            // builder produces a policy, including when nothing is enumerated.
            foreach (var c in _objects(options, pluginCollection))
            {
                var abuild = c.item._buildAxisLabelExpandPolicy(axisView, options);
                if (abuild != null)
                {
                    return abuild;
                }
            }
            return null;
        }
    }
}
