/*
 * Creates the coordinate system definition for radial Sankey charts, but only when asked for the
 * "SankeyRadial" type. That is the same string _SankeyRadialPlotDefinition reports as its
 * coordinate system type, which links the two. A shared default instance is exposed, and
 * queryInterface lets callers reach it as a builder or as a plugin by interface name.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Runtime.CompilerServices;
    using GrapeCity.DataVisualization.TypeScript;

    public class _SankeyRadialCoordinateSystemPlugin : ICoordinateSystemDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// Single shared instance that carries no per-call state beyond its fixed plugin identity.
        /// </summary>
        public static readonly _SankeyRadialCoordinateSystemPlugin _defaultPlugin = new _SankeyRadialCoordinateSystemPlugin();

        public _SankeyRadialCoordinateSystemPlugin()
        {
            PluginName = "SankeyRadial";
            PluginType = "CoordinateSystem";
            priority = 0;
        }

        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(
            IPlotListLayoutDefinition layoutDefinition,
            string type,
            GrapeCity.DataVisualization.Options.HAlign? hAlign,
            GrapeCity.DataVisualization.Options.VAlign? vAlign)
        {
            // Exact, case-sensitive match; any other type string gives null and builds no
            // definition.
            if (type == "SankeyRadial")
            {
                return new _SankeyRadialCoordinateSystemDefinition(layoutDefinition, type, hAlign, vAlign);
            }
            return null;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// The string switch compares ordinally and case-sensitively, so an unknown or differently
        /// cased name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ICoordinateSystemDefinitionBuilder":
                    return this;
                case "IPlugin":
                    return this;
                default:
                    return null;
            }
        }
    }
}
