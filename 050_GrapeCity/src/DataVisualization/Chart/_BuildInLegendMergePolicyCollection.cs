/*
 * Builds legend merge policies from registered builders. One shared instance is created on first
 * request, with an empty builder list and the "LegendMergePolicy" plugin type. `_convert` narrows
 * plugins to policy builders. `_legendMergePolicies` asks each builder that the base class yields
 * for the given options and plugins to make a policy from the legends.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInLegendMergePolicyCollection : _BuildInObjectCollection<ILegendMergePolicyBuilder>
    {
        private static _BuildInLegendMergePolicyCollection _defaultBuildInLegendMergePolicy;
        public const string _pluginType = "LegendMergePolicy";
        /// <summary>
        /// For a static method, Synchronized takes a lock on the type, so two threads asking at
        /// once cannot each create and store their own instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInLegendMergePolicyCollection _defaultBuildInLegendMergePolicies()
        {
            if (_defaultBuildInLegendMergePolicy == null)
            {
                _defaultBuildInLegendMergePolicy = new _BuildInLegendMergePolicyCollection(new System.Collections.Generic.List<ILegendMergePolicyBuilder>(), _pluginType);
            }
            return _defaultBuildInLegendMergePolicy;
        }
        public _BuildInLegendMergePolicyCollection(List<ILegendMergePolicyBuilder> objects, string type) : base(objects, type) { }
        protected override ILegendMergePolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is ILegendMergePolicyBuilder)
            {
                return plugin as ILegendMergePolicyBuilder;
            }
            // Plugins of any other kind give null instead of being cast.
            return null;
        }
        public System.Collections.Generic.List<ILegendMergePolicy> _legendMergePolicies(System.Collections.Generic.List<ILegendDataModel> legends, System.Collections.Generic.List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            var output = new System.Collections.Generic.List<ILegendMergePolicy>();
            foreach (var i in this._objects(options, pluginCollection))
            {
                var policy = i.item._buildLegendMergePolicy(legends);
                // A builder may return null for these legends; such results are dropped, so the
                // list holds only real policies and is empty when no builder produces one.
                if (policy != null)
                {
                    output.push(policy);
                }
            }
            return output;
        }
    }
}
