/*
 * Keeps one shared collection of builders for point-space policies, registered under the plugin
 * type "PointSpacePolicy". The base class supplies _objects, which pairs builders with their
 * plugin options. _convert keeps only plugins that implement IPointSpacePolicyBuilder.
 * _pointSpacePolicy asks each builder in turn for a policy for a plot view and takes the first one
 * returned.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using global::GrapeCity.DataVisualization.Options;

    public class _BuildInPointSpacePolicyBuilderCollection : _BuildInObjectCollection<IPointSpacePolicyBuilder>
    {
        private static _BuildInPointSpacePolicyBuilderCollection _buildInPointSpacePolicyBuildersStore = null;

        public const string _pluginType = "PointSpacePolicy";

        /// <summary>
        /// Synchronized puts the check-and-create under a lock, so threads calling at the same time
        /// on first use get the same instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInPointSpacePolicyBuilderCollection _buildInPointSpacePolicyBuilders()
        {
            if (_BuildInPointSpacePolicyBuilderCollection._buildInPointSpacePolicyBuildersStore == null)
            {

                // The store starts with an empty list and is created on the first call, not at
                // type load.
                _BuildInPointSpacePolicyBuilderCollection._buildInPointSpacePolicyBuildersStore = new _BuildInPointSpacePolicyBuilderCollection(new List<IPointSpacePolicyBuilder>(), _BuildInPointSpacePolicyBuilderCollection._pluginType);

            }
            return _BuildInPointSpacePolicyBuilderCollection._buildInPointSpacePolicyBuildersStore;
        }

        public _BuildInPointSpacePolicyBuilderCollection(List<IPointSpacePolicyBuilder> objects, string type) : base(objects, type)
        {

        }

        protected override
             IPointSpacePolicyBuilder
        _convert(IPlugin plugin)
        {
            // Plugins of any other kind map to null.
            return (plugin is IPointSpacePolicyBuilder) ? (plugin as IPointSpacePolicyBuilder) : 

            null;
        }

        public IPointSpacePolicy _pointSpacePolicy(IPlotView plotView, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            IPointSpacePolicy ret = null;

            // The order of _objects sets the priority: the first builder that returns a non-null
            // policy wins, and builders that return null are passed over.
            foreach (_BuildInObjectInfo<IPointSpacePolicyBuilder> item in this._objects(pluginOptions, pluginCollection))
            {


                IPointSpacePolicy pointSpacePolicy = item.item._buildPointSpacePolicy(plotView, item.option);

                if (pointSpacePolicy != null)
                {
                    return pointSpacePolicy;
                }

            }

            // Still null here when there are no builders or all of them declined.
            return ret;
        }

    }
}
