/*
 * Supplies waterfall overlay definitions: when the plot definition is a waterfall plot and its bar
 * options turn connector lines on, it builds an Excel-style connecting line definition that
 * carries the configured connector line style. In every other case it builds nothing and returns
 * null. A shared static instance is exposed, and queryInterface returns this instance for the
 * builder and plugin interface names only.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Excel水平桥接线覆盖插件
  /// </summary>
  public class ExcelWaterfallOverlayPlugin : _DefaultWaterfallOverlayDefinitionBuilder
  {
    /// <summary>
    /// 默认插件
    /// </summary>
    public static readonly ExcelWaterfallOverlayPlugin defaultPlugin = new ExcelWaterfallOverlayPlugin();

    /// <summary>
    /// initialization
    /// </summary>
    public ExcelWaterfallOverlayPlugin()
    {
      name = "ExcelWaterfall";
      type = "Waterfall";
      priority = 10;
    }

    /// <inheritdoc />
    public override IOverlayDefinition _buildWaterfallOverlayDefinition(IPlotDefinition plotDefinition)
    {
      if (plotDefinition is IWaterfallPlotDefinition)
      {
        // With connector lines switched off, no overlay is created, so control falls through to
        // the null return below.
        if (plotDefinition._plotConfigOption.bar.connectorLines)
          return new _ExcelWaterfallConnectingLineDefinition(plotDefinition, plotDefinition._plotConfigOption.bar.connectorLineStyle);
      }
      return null;
    }
    #region IPlugin Implementation

    /// <inheritdoc />
    public string name { get; private set; }

    /// <inheritdoc />
    public string type { get; private set; }

    /// <inheritdoc />
    public double priority { get; private set; }

    #endregion

    #region IQueryInterface Implementation
    /// <inheritdoc />
    public override IQueryInterface queryInterface(string name)
    {
      // Any other interface name yields null, so callers can reach no other capability of this
      // plugin through the query.
      if (name == "IWaterfallOverlayDefinitionBuilder" || name == "IPlugin")
      {
        return this;
      }
      return null;
    }
    #endregion
  }
}
