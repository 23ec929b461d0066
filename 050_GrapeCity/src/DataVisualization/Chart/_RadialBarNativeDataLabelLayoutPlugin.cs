/*
 * Plugin that supplies the radial cartesian data-label layout policy for any bar cartesian plot
 * view in polygonal or radial axis mode, and returns null otherwise. Unlike the two pie plugins it
 * requires neither a pie nor smart overlapping labels, so it also accepts pie plots they reject.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// PlugIn field for INativeDataLabelLayoutBuilder
  /// </summary>
  public class _RadialBarNativeDataLabelLayoutPlugin : INativeDataLabelLayoutBuilder, IQueryInterface, IPlugin
  {
    // Instance of _RadialBarNativeDataLabelLayoutPlugin
    public static readonly _RadialBarNativeDataLabelLayoutPlugin _defaultPlugin = new _RadialBarNativeDataLabelLayoutPlugin();

    /// <summary>
    /// Constructor of the _RadialBarNativeDataLabelLayoutPlugin
    /// </summary>
    public _RadialBarNativeDataLabelLayoutPlugin()
    {
      this.name = "RadialBar";
      this.type = "DataLabelLayoutPlugin";
      // Lowest priority of the three data label layout plugins sharing this type string.
      this.priority = 1;
    }

    public IPlotDataLabelViewListLayoutPolicy _buildDataLabelLayout(IPlotView plotView)
    {
      if (!(plotView is ICartesianPlotView) || !(plotView is IBarCartesianPlotView))
        return (IPlotDataLabelViewListLayoutPolicy)null;

      IBarCartesianPlotView barPlotView = plotView as IBarCartesianPlotView;
      AxisMode axisMode = barPlotView._getCartesianPlotDefinition()._getAxisMode();
      // Any other axis mode gets no layout from this plugin.
      if (axisMode != AxisMode.Polygonal && axisMode != AxisMode.Radial)
        return (IPlotDataLabelViewListLayoutPolicy)null;

      // The policy is typed on ICartesianPlotView even though the bar view is passed in.
      return (IPlotDataLabelViewListLayoutPolicy)new _RadialCartesianPlotDataLabelViewListLayoutPolicy<ICartesianPlotView>(barPlotView);
    }

    public string name { get; private set; }

    public string type { get; private set; }

    public double priority { get; private set; }
    /// <summary>
    /// Both supported names map to this instance; any other name gives null.
    /// </summary>
    public IQueryInterface queryInterface(string name)
    {
      switch (name)
      {
        case "IPlugin":
          return (IQueryInterface)this;
        case "INativeDataLabelLayoutBuilder":
          return (IQueryInterface)this;
        default:
          return (IQueryInterface)null;
      }
    }
  }
}
