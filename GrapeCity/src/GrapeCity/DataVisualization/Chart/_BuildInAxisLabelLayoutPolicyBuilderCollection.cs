/*
 * Holds one shared, lazily created collection of axis label layout policy builders and uses it to
 * choose a layout policy for an axis view. The shared collection is seeded with the
 * _DefaultAxisLabelLayoutPolicy singleton, which acts as its own builder. _axisLabelLayoutPolicy
 * walks the builders that the base _objects yields for the options and plugin collection, and
 * returns the first policy that is not null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInAxisLabelLayoutPolicyBuilderCollection:_BuildInObjectCollection<IAxisLabelLayoutPolicyBuilder>
    {
        private static _BuildInAxisLabelLayoutPolicyBuilderCollection s_defaultBuildInAxisLabelLayoutPolicyBuilders;
        public const string _pluginType = "AxisLabelLayoutPolicy";

        /// <summary>
        /// The type-level lock from Synchronized keeps concurrent first callers from creating two
        /// shared collections.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInAxisLabelLayoutPolicyBuilderCollection defaultBuildInAxisLabelLayoutPolicyBuilders()
        {
            if (s_defaultBuildInAxisLabelLayoutPolicyBuilders == null)
            {
                // The seeded default builder always returns itself, so whenever _objects yields
                // it, a policy is found.
                s_defaultBuildInAxisLabelLayoutPolicyBuilders = new _BuildInAxisLabelLayoutPolicyBuilderCollection(new List<IAxisLabelLayoutPolicyBuilder>() { _DefaultAxisLabelLayoutPolicy.defaultAxisLabelLayoutPolicy }, _pluginType);
            }
            return s_defaultBuildInAxisLabelLayoutPolicyBuilders;
        }
        public _BuildInAxisLabelLayoutPolicyBuilderCollection(List<IAxisLabelLayoutPolicyBuilder> objects, string type) : base(objects, type) {

        }

        protected override  IAxisLabelLayoutPolicyBuilder _convert(IPlugin plugin)
        {
            // Returns null for any plugin that is not a layout policy builder.
            if (plugin is IAxisLabelLayoutPolicyBuilder)
            {
                return plugin as IAxisLabelLayoutPolicyBuilder;
            }
            return null;
        }

        public IAxisLabelLayoutPolicy _axisLabelLayoutPolicy(IAxisView axisView, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            // Builders are tried in the order that _objects yields them. The method returns null
            // only if no yielded builder produces a policy.
            foreach (var c in _objects(options, pluginCollection))
            {
                var abuild = c.item._buildAxisLabelLayoutPolicy(axisView, options);
                if (abuild != null)
                {
                    return abuild;
                }
            }
            return null;
        }
    }
}
