/*
 * Creates text-category axis definitions for plots whose coordinate system type is TextCategories
 * or MirrorTextCategories, returning null otherwise; a shared default instance is provided.
 */
using GrapeCity.DataVisualization.Options;


namespace GrapeCity.DataVisualization.Chart
{
  public class _TextAxisDefinitionBuilder : IAxisDefinitionBuilder, IQueryInterface, IPlugin
  {
    public static readonly _TextAxisDefinitionBuilder _defaultTextAxisDefinitionBuilder = new _TextAxisDefinitionBuilder();
  
    public _TextAxisDefinitionBuilder()
    {
      this.name = "TextAxis";
      this.type = "Axis";
      this.priority = 1;
    }

    public string name { get; private set; }

    public string type { get; private set; }

    public double priority { get; private set; }
  
    public IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
    {
      // Neither the axis option's type nor any swapAxes setting is read here, so every matching
      // axis, whether X or not, is defined as horizontal.
      switch (plotDefinition._getCoordinateSystemType())
      {
        case "TextCategories":
        case "MirrorTextCategories":
          return new _TextAxisDefinition(coordinateSystemDefinition, axisOption, Orientation.Horizontal, null);
      }
      return null;
    }

    public IQueryInterface queryInterface(string name)
    {
      // Answers for both its builder role and its plugin role.
      if (name == "IAxisDefinitionBuilder" || name == "IPlugin")
      {
        return this;
      }
      return null;
    }
  }
}
