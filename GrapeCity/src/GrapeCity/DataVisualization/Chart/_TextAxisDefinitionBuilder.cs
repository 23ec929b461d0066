/*
 * Builds the axis definition for text-category plots. When asked for an axis, it checks the plot's
 * coordinate system type and returns a horizontal _TextAxisDefinition only for "TextCategories" or
 * "MirrorTextCategories". The constructor sets a fixed plugin name, type and priority, and
 * queryInterface exposes the same object under both its plugin and builder names.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextAxisDefinitionBuilder : IAxisDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _TextAxisDefinitionBuilder _defaultTextAxisDefinitionBuilder = new _TextAxisDefinitionBuilder();

        public _TextAxisDefinitionBuilder()
        {
            this.PluginName = "TextAxis";
            this.PluginType = "Axis";
            this.priority = 1;
        }


        public IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IAxisOption axisOption)
        {
            // Any other coordinate system type falls through to null, so this builder declines the
            // plot.
            if (plotDefinition._getCoordinateSystemType() == "TextCategories" || plotDefinition._getCoordinateSystemType() == "MirrorTextCategories")
            {
                return new _TextAxisDefinition(coordinateSystemDefinition, axisOption, Orientation.Horizontal, null);
            }
            return null;
        }

        #region IPlugin
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            // Names are compared exactly, so any other name or casing yields null.
            if (name == "IPlugin" || name == "IAxisDefinitionBuilder") return this;
            return null;
        }
        #endregion
    }
}
