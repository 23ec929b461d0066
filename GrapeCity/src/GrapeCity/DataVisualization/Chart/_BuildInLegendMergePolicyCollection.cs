/*
 * Holds the builders of legend merge policies registered under the plugin type
 * "LegendMergePolicy", with one shared default instance created on first request.
 * _legendMergePolicies asks each builder item that the base class's _objects yields for the given
 * options and plugin collection to build a policy for the legends. It collects the non-null
 * policies in the order the builders come.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInLegendMergePolicyCollection : _BuildInObjectCollection<ILegendMergePolicyBuilder>
    {
        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls still
        /// create only one default instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInLegendMergePolicyCollection _defaultBuildInLegendMergePolicies()
        {
            if ((defaultInstance == null))
            {
                // The default instance starts with an empty builder list.
                defaultInstance = new _BuildInLegendMergePolicyCollection(new System.Collections.Generic.List<ILegendMergePolicyBuilder>(), _pluginType);
            }

            return defaultInstance;
        }

        public _BuildInLegendMergePolicyCollection(System.Collections.Generic.List<ILegendMergePolicyBuilder> objects, string type) : base(objects, type)
        {
        }

        protected override ILegendMergePolicyBuilder _convert(IPlugin plugin)
        {
            // Plugins that do not implement ILegendMergePolicyBuilder give null here.
            if ((((object)plugin) is ILegendMergePolicyBuilder))
            {
                return ((object)plugin) as ILegendMergePolicyBuilder;
            }

            return null;
        }

        private static _BuildInLegendMergePolicyCollection defaultInstance;

        public const string _pluginType = "LegendMergePolicy";

        public System.Collections.Generic.List<ILegendMergePolicy> _legendMergePolicies(System.Collections.Generic.List<ILegendDataModel> legends, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            System.Collections.Generic.List<ILegendMergePolicy> result = default(System.Collections.Generic.List<ILegendMergePolicy>);
            result = new System.Collections.Generic.List<ILegendMergePolicy>();
            foreach (var item in _objects(options, pluginCollection))
            {
                ILegendMergePolicy legendMergePolicy = item.item._buildLegendMergePolicy(legends);
                // Builders that return null are skipped, so the result may be shorter than the
                // builder list, or empty.
                if ((legendMergePolicy != null))
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(result, legendMergePolicy);
                }
            }

            return result;
        }
    }
}
