/*
 * Builds a radial Sankey plot definition from a plot option whose type is "Sankey" and whose
 * config axis mode is Radial; every other option gives null. The data schema is looked up on the
 * layout definition through option.data. Like the coordinate system plugin, it exposes a shared
 * default instance and answers queryInterface for its builder and plugin interfaces.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _SankeyRadialPlotPlugin : IPlotDefinitionBuilder, IPlugin
    {
        public static readonly _SankeyRadialPlotPlugin _defaultPlugin = new _SankeyRadialPlotPlugin();

        public _SankeyRadialPlotPlugin()
        {
            // Same name as the coordinate system plugin; only PluginType tells the two apart.
            PluginName = "SankeyRadial";
            PluginType = "Plot";
            priority = 0;
        }

        #region interface IPlotDefinitionBuilder

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // Both conditions must hold, so a "Sankey" option in any other axis mode gets null
            // here.
            if (option.type == "Sankey" && option.config.axisMode == AxisMode.Radial)
            {
                return new _SankeyRadialPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option);
            }
            return null;
        }

        #endregion

        #region interface IPlugin

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Ordinal, case-sensitive name match; any other name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlotDefinitionBuilder":
                    return this;
                case "IPlugin":
                    return this;
                default:
                    return null;
            }
        }

        #endregion


    }
}
