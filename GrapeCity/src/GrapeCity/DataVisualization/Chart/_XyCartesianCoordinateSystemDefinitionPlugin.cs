/*
 * Plugin that builds XY Cartesian coordinate system definitions only for the "CartesianXy" type,
 * passing the layout and alignment through, and returns null for any other type. It reports itself
 * through queryInterface as IPlugin and ICoordinateSystemDefinitionBuilder, and a shared instance
 * is exposed as _defaultPlugin.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _XyCartesianCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder, IPlugin
  {
    public static readonly _XyCartesianCoordinateSystemDefinitionPlugin _defaultPlugin = new _XyCartesianCoordinateSystemDefinitionPlugin();
    public _XyCartesianCoordinateSystemDefinitionPlugin()
    {
      PluginName = "CoordinateSystem";
      PluginType = "CoordinateSystem";
      // These values can be assigned only here, because the setters are private.
      priority = 1;
    }

    public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, GrapeCity.DataVisualization.Options.HAlign? hAlign, GrapeCity.DataVisualization.Options.VAlign? vAlign)
    {
      // Case-sensitive comparison, so a null or differently cased type yields null.
      if(type == "CartesianXy")
      {
        return new _XyCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign, null);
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
      // Names other than the two listed, including null, get null.
      return null;
    }
  }
}
