/*
 * Plugin that builds radial Cartesian coordinate system definitions only for the "CartesianRadial"
 * type and returns null for any other type. It reports itself through queryInterface as both
 * IPlugin and ICoordinateSystemDefinitionBuilder, and a shared instance is exposed as
 * _defaultPlugin.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _RadialCartesianCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder, IPlugin
  {
    public static readonly _RadialCartesianCoordinateSystemDefinitionPlugin _defaultPlugin = new _RadialCartesianCoordinateSystemDefinitionPlugin();
    public _RadialCartesianCoordinateSystemDefinitionPlugin()
    {
      PluginName = "CoordinateSystem";
      PluginType = "CoordinateSystem";
      // Name, type and priority are set only here, because the setters are private.
      priority = 1;
    }

    public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, GrapeCity.DataVisualization.Options.HAlign? hAlign, GrapeCity.DataVisualization.Options.VAlign? vAlign)
    {
      // Case-sensitive comparison, so a null or differently cased type falls through to null.
      if(type == "CartesianRadial")
      {
        return new _RadialCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
      }
      return null;
    }

    public string PluginName { get; private set; }

    public string PluginType { get; private set; }

    public double priority { get; private set; }

    public IQueryInterface queryInterface(string name)
    {
      switch(name)
      {
        case "IPlugin":
        case "ICoordinateSystemDefinitionBuilder":
          return this;
      }
      // Any other name, including null, gets null.
      return null;
    }
  }
}
