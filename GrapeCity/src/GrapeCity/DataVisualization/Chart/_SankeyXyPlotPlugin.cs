/*
 * Plugin that turns a plot option into a Cartesian Sankey plot definition. It answers interface
 * queries only for its builder and plugin roles.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public class _SankeyXyPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
  {
    public static readonly _SankeyXyPlotPlugin _defaultPlugin = new _SankeyXyPlotPlugin();

    public _SankeyXyPlotPlugin()
    {
      PluginName = "SankeyXy";
      PluginType = "Plot";
      priority = 0;
    }

    public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, GrapeCity.DataVisualization.Options.IPlotOption option, IPlotDefinitionBuildContext context)
    {
      // Any other type or axis mode gets null. The data schema is looked up from the layout by the
      // option's data.
      if (option.type == "Sankey" && option.config.axisMode == GrapeCity.DataVisualization.Options.AxisMode.Cartesian)
      {
        return new _SankeyXyPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option);
      }
      return null;
    }

    public string PluginName { get; private set; }
    public string PluginType { get; private set; }
    public double priority { get; private set; }

    public IQueryInterface queryInterface(string name)
    {
      // Any other interface name returns null.
      if (name == "IPlotDefinitionBuilder" || name == "IPlugin")
      {
        return this;
      }
      return null;
    }
  }
}
