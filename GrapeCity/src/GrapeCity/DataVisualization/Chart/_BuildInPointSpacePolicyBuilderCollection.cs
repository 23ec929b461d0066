/*
 * Holds the built-in builders of the "PointSpacePolicy" plugin type and picks the point space
 * policy for a plot view. A lazily created shared instance starts with an empty builder list.
 * _convert keeps only plugins that implement IPointSpacePolicyBuilder. _pointSpacePolicy walks the
 * items returned by the base _objects, each pairing a builder with an option, and asks each
 * builder for a policy in turn.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInPointSpacePolicyBuilderCollection : _BuildInObjectCollection<IPointSpacePolicyBuilder>
    {
        static _BuildInPointSpacePolicyBuilderCollection _buildInPointSpacePolicyBuildersStatic;
        public const string _pluginType = "PointSpacePolicy";
        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls create only
        /// one shared instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInPointSpacePolicyBuilderCollection _buildInPointSpacePolicyBuilders()
        {
            if (_buildInPointSpacePolicyBuildersStatic == null)
            {
                _buildInPointSpacePolicyBuildersStatic = new _BuildInPointSpacePolicyBuilderCollection(new List<IPointSpacePolicyBuilder>(), _pluginType);
            }

            return _buildInPointSpacePolicyBuildersStatic;
        }
        public _BuildInPointSpacePolicyBuilderCollection(List<IPointSpacePolicyBuilder> objects, string type) : base(objects, type)
        {
        }
        protected override IPointSpacePolicyBuilder _convert(IPlugin plugin)
        {
            // A plugin that is not a builder converts to null.
            if (plugin is IPointSpacePolicyBuilder)
            {
                return plugin as IPointSpacePolicyBuilder;
            }

            return null;
        }
        /// <summary>
        /// The first builder that returns a non-null policy wins, and later builders are not asked.
        /// If there are no items or every builder returns null, the result is null.
        /// </summary>
        public IPointSpacePolicy _pointSpacePolicy(IPlotView plotView, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            IPointSpacePolicy retValue = null;
            foreach (var __item19 in _objects(pluginOptions, pluginCollection))
            {
                var p = __item19;
                var point = p.item._buildPointSpacePolicy(plotView, p.option);
                if (point != null)
                {
                    retValue = point;
                    break;
                }
            }

            return retValue;
        }
    }
}
