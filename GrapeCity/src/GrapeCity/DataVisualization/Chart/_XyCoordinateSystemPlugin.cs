/*
 * Plugin, priority 0, that builds Xy coordinate system definitions. The build method creates a
 * definition only when the requested type equals "Xy", passing the layout and alignments through;
 * any other type, including null, returns null. queryInterface returns the plugin itself for
 * "IPlugin" and "ICoordinateSystemDefinitionBuilder" and null for any other name.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _XyCoordinateSystemPlugin : ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _XyCoordinateSystemPlugin _defaultPlugin = new _XyCoordinateSystemPlugin();

        public _XyCoordinateSystemPlugin()
        {
            PluginName = "XyCoordinateSystem";
            PluginType = "CoordinateSystem";
            priority = 0;
        }

        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
        {
            // String equality here is exact and case-sensitive, so "xy" does not match.
            if (type == _XyCoordinateSystemDefinition._type)
            {
                return new _XyCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
            }

            return null;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin" || name == "ICoordinateSystemDefinitionBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
