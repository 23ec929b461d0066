/*
 * A plugin of type "Axis" with priority 1 that creates polygonal axis definitions, but only for
 * plots on "CartesianPolygonal" or "MirrorCartesianPolygonal" coordinate systems. It sets
 * orientation by the same rule as the line axis builder: the axis type decides it, and the plot's
 * swapAxes flag inverts it. A static default instance is provided, and queryInterface returns this
 * same object under either interface name.
 */
using GrapeCity.DataVisualization.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
  public class _PolygonalAxisDefinitionBuilder : IAxisDefinitionBuilder, IQueryInterface, IPlugin
  {
    /// <summary>
    /// A single shared instance, so callers need not construct their own.
    /// </summary>
    public static readonly _PolygonalAxisDefinitionBuilder _defaultPolygonalAxisDefinitionBuilder =
      new _PolygonalAxisDefinitionBuilder();

    public _PolygonalAxisDefinitionBuilder()
    {
      this.name = "PolygonalAxis";
      this.type = "Axis";
      this.priority = 1;
    }

    public IAxisDefinition _buildAxisDefinition(
      ICoordinateSystemDefinition coordinateSystemDefinition,
      IPlotDefinition plotDefinition, Options.IAxisOption axisOption)
    {
      Orientation orientation = Orientation.Horizontal;

      // Both polygonal variants, mirrored and not, share this branch; Xy coordinate systems fall
      // through to null.
      if (plotDefinition._getCoordinateSystemType() == "CartesianPolygonal" ||
          plotDefinition._getCoordinateSystemType() == "MirrorCartesianPolygonal")
      {
        // For example, an X axis with swapAxes false is Horizontal, but with swapAxes true it
        // becomes Vertical.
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

        // Passes null for the view builder argument, as the line axis builder does.
        return new _PolygonalAxisDefinition(coordinateSystemDefinition, axisOption, orientation, null);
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
    /// Only "IAxisDefinitionBuilder" and "IPlugin" return this object; any other name gives null.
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
