/*
 * Creates radial axis definitions only for plots whose coordinate system type is CartesianRadial
 * or MirrorCartesianRadial, returning null for every other type. A shared default instance is
 * provided, and the builder reports itself as a plugin of type Axis named RadialAxis.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _RadialAxisDefinitionBuilder : IAxisDefinitionBuilder, IQueryInterface, IPlugin
  {
    /// <summary>
    /// Holds no state beyond the three fixed properties set in the constructor, so one shared
    /// instance suffices.
    /// </summary>
    public static readonly _RadialAxisDefinitionBuilder _defaultRadialAxisDefinitionBuilder = new _RadialAxisDefinitionBuilder();
  
    public _RadialAxisDefinitionBuilder()
    {
      this.name = "RadialAxis";
      this.type = "Axis";
      this.priority = 1;
    }

    public string name { get; private set; }

    public string type { get; private set; }

    public double priority { get; private set; }
  
    public IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
    {
      Orientation orientation;
      switch (plotDefinition._getCoordinateSystemType())
      {
        case "CartesianRadial":
        case "MirrorCartesianRadial":
          // The swapAxes setting exchanges orientations: when it is on, an X axis becomes vertical
          // and any other axis type horizontal; when it is off, X is horizontal and the rest
          // vertical.
          if (plotDefinition._plotConfigOption.swapAxes)
          {
            orientation = axisOption.type == AxisTypes.X ? Orientation.Vertical : Orientation.Horizontal;
          }
          else
          {
            orientation = axisOption.type == AxisTypes.X ? Orientation.Horizontal : Orientation.Vertical;
          }
          return new _RadialAxisDefinition(coordinateSystemDefinition, axisOption, orientation, null);
      }
      return null;
    }

    public IQueryInterface queryInterface(string name)
    {
      if (name == "IAxisDefinitionBuilder" || name == "IPlugin")
      {
        return this;
      }
      return null;
    }
  }
}
