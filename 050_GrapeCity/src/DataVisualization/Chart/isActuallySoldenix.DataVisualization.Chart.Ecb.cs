/*
 * Builds a stock trendline overlay definition for stock plots, either from a typed exponential
 * moving average trendline option or from a generic JSON overlay option whose type string is
 * "ExponentialMovingAverageTrendline". The plugin reports name "Overlay", type "Overlay" and
 * priority 1. It answers interface queries for "IPlugin" and "IOverlayPlugin". A shared instance
 * is created once by the static constructor.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using GrapeCity.DataVisualization.Options;

  public class _ExponentialMovingAverageStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
  {
    /// <summary>
    /// Represents default overlay plugin.
    ///             It creates a <see cref="_StockTrendlineOverlayDefinition" />.
    /// </summary>
    public static readonly _ExponentialMovingAverageStockTrendlineOverlayPlugin _defaultPlugin;

    private string _name;

    private string _type;

    private double _priority;

    public string name
    {
      get
      {
        return this._name;
      }
      private set
      {
        this._name = value;
      }
    }

    public string type
    {
      get
      {
        return this._type;
      }
      private set
      {
        this._type = value;
      }
    }

    public double priority
    {
      get
      {
        return this._priority;
      }
      private set
      {
        this._priority = value;
      }
    }

    /// <summary>
    /// Plugin constructor.
    /// </summary>
    public _ExponentialMovingAverageStockTrendlineOverlayPlugin()
    {
      this.name = "Overlay";
      this.type = "Overlay";
      this.priority = 1;
    }

    /// <summary>
    /// Overlay definition builder.
    ///             It creates a <see cref="_StockTrendlineOverlayDefinition" />.
    /// </summary>
    public IOverlayDefinition _buildOverlayDefinition(
      IPlotDefinition plotDefinition,
      IOption option,
      IConfigPluginOption pluginOption)
    {
      // Only plot definitions derived from _BaseStockPlotDefinition are handled, and the same cast
      // is reused below; any other plot, including null, yields null.
      if (!(plotDefinition is _BaseStockPlotDefinition))
        return (IOverlayDefinition) null;
      // The typed option is checked first, so an option that is both typed and JSON-backed is used
      // directly and is not re-read from its JSON.
      if (option is IExponentialMovingAverageTrendlineOverlayOption)
      {
        IExponentialMovingAverageTrendlineOverlayOption trendlineOverlayOption = option as IExponentialMovingAverageTrendlineOverlayOption;
        return (IOverlayDefinition) new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, trendlineOverlayOption);
      }
      // For untyped options, the type string must match exactly, case included, and the option
      // must carry JSON, which is wrapped in a new typed option before building; anything else
      // falls through to null.
      if (option is IOverlayOption && (option as IOverlayOption).type == "ExponentialMovingAverageTrendline" && option is IJsonOption)
        return (IOverlayDefinition) new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, (IExponentialMovingAverageTrendlineOverlayOption) new _ExponentialMovingAverageTrendlineOverlayOption((option as IJsonOption).json, false));
      return (IOverlayDefinition) null;
    }

    /// <summary>
    /// Plugin query interface
    /// </summary>
    public IQueryInterface queryInterface(string name)
    {
      // Returns this instance for either of the two recognised names and null for every other
      // name, including null.
      if (name != "IPlugin" && name != "IOverlayPlugin")
        return (IQueryInterface) null;
      else
        return (IQueryInterface) this;
    }

    /// <summary>
    /// Runs once before the class is first used, so _defaultPlugin is always a ready instance with
    /// the constructor's name, type and priority.
    /// </summary>
    static _ExponentialMovingAverageStockTrendlineOverlayPlugin()
    {
      _ExponentialMovingAverageStockTrendlineOverlayPlugin overlayDefinitionPlugin = new _ExponentialMovingAverageStockTrendlineOverlayPlugin();
      _ExponentialMovingAverageStockTrendlineOverlayPlugin._defaultPlugin = overlayDefinitionPlugin;
    }
  }
}
