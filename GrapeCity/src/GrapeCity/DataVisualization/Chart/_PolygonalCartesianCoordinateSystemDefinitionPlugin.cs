/*
 * Acts as the plugin through which the polygonal Cartesian coordinate system is discovered and
 * built. A caller first asks queryInterface for a capability by name, then calls
 * _buildCoordinateSystemDefinition with a type string, getting a definition only for
 * "CartesianPolygonal". Its name, type and priority are fixed when it is constructed and cannot be
 * changed from outside.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
#pragma warning disable CA1801
#pragma warning disable CA2208
#pragma warning disable CS0219
#pragma warning disable CS1591
#pragma warning disable CS8019
#pragma warning disable CS8632

namespace GrapeCity.DataVisualization.Chart
{


    public class _PolygonalCartesianCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// The one default instance; the plugin holds no per-request state, so it can be shared.
        /// </summary>
        public static readonly _PolygonalCartesianCoordinateSystemDefinitionPlugin _defaultPlugin = new _PolygonalCartesianCoordinateSystemDefinitionPlugin();
        public _PolygonalCartesianCoordinateSystemDefinitionPlugin()
        {
            PluginName = "CoordinateSystem";
            PluginType = "CoordinateSystem";
            // Priority is set to 1 here and nowhere else, because the setter is private.
            priority = 1;
        }
        private string pluginName;
        public string PluginName
        {
            get
            {
                return pluginName;
            }
            private set
            {
                pluginName = value;
            }
        }
        private string pluginType;
        public string PluginType
        {
            get
            {
                return pluginType;
            }
            private set
            {
                pluginType = value;
            }
        }
        double priorityValue;
        public double priority
        {
            get
            {
                return priorityValue;
            }
            private set
            {
                priorityValue = value;
            }
        }
        /// <summary>
        /// Returns null rather than throwing for any other type, including a null type, so a caller
        /// can try several builders in turn until one answers.
        /// </summary>
        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
        {
            // Ordinal, case-sensitive match: "cartesianpolygonal" does not match and yields null.
            if (type == _PolygonalCartesianCoordinateSystemDefinition._type)
            {
                return new _PolygonalCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
            }
            return null;
        }
        /// <summary>
        /// Capability lookup by interface name: both supported names return this same object, and
        /// any other name, including null, returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ICoordinateSystemDefinitionBuilder":
                    return this;
            }
            return null;
        }
    }
}
