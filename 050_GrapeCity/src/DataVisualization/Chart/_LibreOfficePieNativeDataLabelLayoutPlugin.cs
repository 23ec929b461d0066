/*
 * Plugin that supplies a pie data-label layout policy for bar plot views. _buildDataLabelLayout
 * runs a chain of checks and returns null as soon as one fails: the plot must be a bar cartesian
 * view in polygonal or radial axis mode, must be a pie, and must request smart overlapping labels.
 * queryInterface exposes this same instance under two interface names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// PlugIn field for INativeDataLabelLayoutBuilder
  /// </summary>
  public class _LibreOfficePieNativeDataLabelLayoutPlugin : INativeDataLabelLayoutBuilder, IQueryInterface, IPlugin
  {
    // Instance of _LibreOfficePieNativeDataLabelLayoutPlugin
    public static readonly _LibreOfficePieNativeDataLabelLayoutPlugin _defaultPlugin = new _LibreOfficePieNativeDataLabelLayoutPlugin();

    /// <summary>
    /// Constructor of the _LibreOfficePieNativeDataLabelLayoutPlugin
    /// </summary>
    public _LibreOfficePieNativeDataLabelLayoutPlugin()
    {
      this.name = "LibreOfficeLayoutPlugin";
      this.type = "DataLabelLayoutPlugin";
      // Higher than the Pie (2) and RadialBar (1) plugins, which share the same type string.
      this.priority = 3;
    }

    public IPlotDataLabelViewListLayoutPolicy _buildDataLabelLayout(IPlotView plotView)
    {
      if (!(plotView is ICartesianPlotView) || !(plotView is IBarCartesianPlotView))
        return (IPlotDataLabelViewListLayoutPolicy)null;

      IBarCartesianPlotView barPlotView = plotView as IBarCartesianPlotView;
      AxisMode axisMode = barPlotView._getCartesianPlotDefinition()._getAxisMode();
      if (axisMode != AxisMode.Polygonal && axisMode != AxisMode.Radial)
        return (IPlotDataLabelViewListLayoutPolicy)null;

      // Same conditions as the Pie plugin; only the returned layout type differs.
      if (!barPlotView._isPie() || barPlotView._dataPointDataLabelOption().overlappingLabels != GrapeCity.DataVisualization.Options.OverlappingLabels.Smart)
        return (IPlotDataLabelViewListLayoutPolicy)null;

      return (IPlotDataLabelViewListLayoutPolicy)new _LibreOfficePiePlotDataLabelViewLayout<IBarCartesianPlotView>(barPlotView);
    }

    public string name { get; private set; }

    public string type { get; private set; }

    public double priority { get; private set; }
    /// <summary>
    /// Answers only the two listed names; any other name, including null, falls to the default case
    /// and yields null.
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
