/*
 * A plugin of type "Axis" with priority 1 that builds line axis definitions, but only for plots
 * whose coordinate system type is "CartesianXy" or "MirrorCartesianXy". It derives the axis
 * orientation from the axis type and the plot's swapAxes flag. A shared default instance is kept,
 * and callers reach it through queryInterface.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _LineAxisDefinitionBuilder : IAxisDefinitionBuilder, IQueryInterface, IPlugin
  {
    /// <summary>
    /// A single shared instance, so callers need not create their own.
    /// </summary>
    public static readonly _LineAxisDefinitionBuilder _defaultLineAxisDefinitionBuilder =
      new _LineAxisDefinitionBuilder();

    public _LineAxisDefinitionBuilder()
    {
      this.name = "LineAxis";
      this.type = "Axis";
      this.priority = 1;
    }

    public IAxisDefinition _buildAxisDefinition(
      ICoordinateSystemDefinition coordinateSystemDefinition,
      IPlotDefinition plotDefinition, Options.IAxisOption axisOption)
    {
      // This starting value is only a placeholder; every path that returns a definition assigns
      // the orientation again.
      Orientation orientation = Orientation.Horizontal;

      if (plotDefinition._getCoordinateSystemType() == "CartesianXy" ||
          plotDefinition._getCoordinateSystemType() == "MirrorCartesianXy")
      {
        // Without swapping, X is horizontal and every other axis type is vertical; swapping flips
        // both. For example, a Y axis with swapAxes true becomes Horizontal.
        if (plotDefinition._plotConfigOption.swapAxes == false)
        {
          if (axisOption.type == Options.AxisType.X)
          {
            orientation = Orientation.Horizontal;
          }
          else
          {
            orientation = Orientation.Vertical;
          }
        }
        else
        {
          if (axisOption.type == Options.AxisType.X)
          {
            orientation = Orientation.Vertical;
          }
          else
          {
            orientation = Orientation.Horizontal;
          }
        }

        // Passes null for the view builder argument.
        return new _LineAxisDefinition(coordinateSystemDefinition, axisOption, orientation, null);
      }

      // Any other coordinate system type produces no definition.
      return null;
    }

    public string name
    {
      get;
      private set;
    }

    public string type
    {
      get;
      private set;
    }

    public double priority
    {
      get;
      private set;
    }

    /// <summary>
    /// The same object answers both the "IAxisDefinitionBuilder" and "IPlugin" names; any other
    /// name gives null.
    /// </summary>
    public IQueryInterface queryInterface(string name)
    {
      if (name == "IAxisDefinitionBuilder")
      {
        return this;
      }

      if (name == "IPlugin")
      {
        return this;
      }

      return null;
    }
  }
}
