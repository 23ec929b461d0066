/*
 * Holds one shared, lazily created collection of grid line display policy builders and resolves
 * which display policy a chart uses. The static accessor creates the shared collection once, with
 * no built-in builders. _gridLineDisplayPolicy takes the first policy that any builder yielded by
 * the base _objects returns. When none does, it falls back to the _DefaultGridLineDisplayPolicy
 * singleton, so a policy is always returned.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInGridLineDisplayPolicyBuilderCollection : _BuildInObjectCollection<IGridLineDisplayPolicyBuilder>
    {
        private static _BuildInGridLineDisplayPolicyBuilderCollection _s_defaultBuildInGridLineDisplayPolicyBuilders;
        /// <summary>
        /// This plugin type string, unlike the other two collections, ends in "Builder". It is
        /// passed unchanged to the base class.
        /// </summary>
        public const string _pluginType = "GridLineDisplayPolicyBuilder";

        /// <summary>
        /// Synchronized on this static method locks on the type, so only one shared instance is
        /// ever stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInGridLineDisplayPolicyBuilderCollection _defaultBuildInGridLineDisplayPolicyBuilders()
        {
            if (_s_defaultBuildInGridLineDisplayPolicyBuilders == null)
            {
                _s_defaultBuildInGridLineDisplayPolicyBuilders = new _BuildInGridLineDisplayPolicyBuilderCollection(new List<IGridLineDisplayPolicyBuilder>(), _pluginType);
            }
            return _s_defaultBuildInGridLineDisplayPolicyBuilders;
        }
        public _BuildInGridLineDisplayPolicyBuilderCollection(List<IGridLineDisplayPolicyBuilder> objects, string type) : base(objects, type) {
        }

        protected override IGridLineDisplayPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is IGridLineDisplayPolicyBuilder)
            {
                return plugin as IGridLineDisplayPolicyBuilder;
            }
            return null;
        }

        public IGridLineDisplayPolicy _gridLineDisplayPolicy(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            foreach (var c in _objects(pluginOptions, pluginCollection))
            {
                // Builders here take no arguments, so the result cannot depend on the options or
                // the axis.
                var builder = c.item._buildGridLineDisplayPolicy();
                if (builder != null)
                {
                    return builder;
                }
            }
            // The static readonly default is assigned in a static constructor, so this fallback is
            // never null.
            return _DefaultGridLineDisplayPolicy._defaultGridLineDisplayPolicy;
        }
    }
}
