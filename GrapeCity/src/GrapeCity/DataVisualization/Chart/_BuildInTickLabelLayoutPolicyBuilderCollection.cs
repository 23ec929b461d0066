/*
 * Provides one shared collection of built-in tick-label layout policy builders, registered under
 * the "TickLabelLayout" plugin type. For an axis, it tries the builders matched to the given
 * options and plugins in turn, keeps the first policy one of them produces, and otherwise falls
 * back to the default policy.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _BuildInTickLabelLayoutPolicyBuilderCollection : _BuildInObjectCollection<ITickLabelLayoutPolicyBuilder> {

        public const string _pluginType = "TickLabelLayout";
        private static _BuildInTickLabelLayoutPolicyBuilderCollection _defaultInstance;

        public static _BuildInTickLabelLayoutPolicyBuilderCollection _defaultBuilders() {
            // Locking on the type makes concurrent first calls create a single shared instance,
            // which starts with an empty builder list.
            lock (typeof(_BuildInTickLabelLayoutPolicyBuilderCollection)) {
                if (_defaultInstance == null) {
                    _defaultInstance = new _BuildInTickLabelLayoutPolicyBuilderCollection(new List<ITickLabelLayoutPolicyBuilder>(), _pluginType);
                }
                return _defaultInstance;
            }
        }

        public _BuildInTickLabelLayoutPolicyBuilderCollection(List<ITickLabelLayoutPolicyBuilder> objects, string type) : base(objects, type) { }

        protected override ITickLabelLayoutPolicyBuilder _convert(IPlugin plugin) {
            // Plugins that are not tick-label layout builders become null.
            return plugin is ITickLabelLayoutPolicyBuilder ? (ITickLabelLayoutPolicyBuilder)plugin : null;
        }

        public ITickLabelLayoutPolicy _tickLabelLayoutPolicy(IAxisView axis, List<IConfigPluginOption> options, PluginCollection pluginCollection) {
            ITickLabelLayoutPolicy tickLabelLayoutPolicy = null;
            // Each entry pairs a builder with its option, and the first non-null policy returned
            // ends the loop, so the order of the entries decides precedence.
            foreach (var info in this._objects(options, pluginCollection)) {
                tickLabelLayoutPolicy = info.item._buildTickLabelLayoutPolicy(axis, info.option);
                if (tickLabelLayoutPolicy != null) {
                    return tickLabelLayoutPolicy;
                }
            }
            // If every builder returns null or there are none, the default policy is used, so the
            // result is never null.
            return new _DefaultTickLabelLayoutPolicy();
        }
    }
}
