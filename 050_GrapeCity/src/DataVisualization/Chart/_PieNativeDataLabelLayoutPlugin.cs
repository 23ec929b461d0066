/*
 * Plugin that builds the pie data-label layout policy when a plot qualifies: bar cartesian view,
 * polygonal or radial axis mode, pie chart, and smart overlapping labels. Any failed check returns
 * null, so this plugin then supplies no layout.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// PlugIn field for INativeDataLabelLayoutBuilder
  /// </summary>
  public class _PieNativeDataLabelLayoutPlugin : INativeDataLabelLayoutBuilder, IQueryInterface, IPlugin
  {
    // Instance of _PieNativeDataLabelLayoutPlugin
    public static readonly _PieNativeDataLabelLayoutPlugin _defaultPlugin = new _PieNativeDataLabelLayoutPlugin();

    /// <summary>
    /// Constructor of the _PieNativeDataLabelLayoutPlugin
    /// </summary>
    public _PieNativeDataLabelLayoutPlugin()
    {
      this.name = "Pie";
      this.type = "DataLabelLayoutPlugin";
      // Priority 2 sits between the LibreOffice plugin (3) and RadialBar (1), which use the same
      // type string.
      this.priority = 2;
    }

    public IPlotDataLabelViewListLayoutPolicy _buildDataLabelLayout(IPlotView plotView)
    {
      if (!(plotView is ICartesianPlotView) || !(plotView is IBarCartesianPlotView))
        return (IPlotDataLabelViewListLayoutPolicy)null;

      IBarCartesianPlotView barPlotView = plotView as IBarCartesianPlotView;
      AxisMode axisMode = barPlotView._getCartesianPlotDefinition()._getAxisMode();
      if (axisMode != AxisMode.Polygonal && axisMode != AxisMode.Radial)
        return (IPlotDataLabelViewListLayoutPolicy)null;

      // This pie and smart-overlap test is what separates it from the RadialBar plugin, which
      // stops after the axis check.
      if (!barPlotView._isPie() || barPlotView._dataPointDataLabelOption().overlappingLabels != GrapeCity.DataVisualization.Options.OverlappingLabels.Smart)
        return (IPlotDataLabelViewListLayoutPolicy)null;

      return (IPlotDataLabelViewListLayoutPolicy)new _PiePlotDataLabelViewLayout<IBarCartesianPlotView>(barPlotView);
    }

    public string name { get; private set; }

    public string type { get; private set; }

    public double priority { get; private set; }
    /// <summary>
    /// Returns this instance for both supported names and null otherwise.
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
