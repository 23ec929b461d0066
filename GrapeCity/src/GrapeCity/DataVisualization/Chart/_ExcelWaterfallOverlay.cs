/*
 * Adds a connecting-line overlay to waterfall charts. The plugin acts as a waterfall overlay
 * definition builder and first checks the plot definition. When connector lines are enabled, it
 * creates a connecting-line definition carrying the configured bar connector line style. That
 * definition later produces the overlay view, but only for bar Cartesian plot views.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Line definition that differs from its base only in the overlay view it builds.
    /// </summary>
    public class _ExcelWaterfallConnectingLineDefinition : _WaterfallConnectLineDefinition
    {
        public _ExcelWaterfallConnectingLineDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.ILineStyleOption option) : base(plotDefinition, option)
        {

        }

        /// <summary>
        /// Any plot view that is not a bar Cartesian view gets null, so no connecting line is built
        /// for it.
        /// </summary>
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            if (plotView is IBarCartesianPlotView)
            {
                return new _ExcelWaterfallConnectingLineOverlayView(plotView as IBarCartesianPlotView, this) as IOverlayView;
            }
            return null;
        }
    }
    ///<summary>
    ///add custom waterfall overlay
    ///</summary>
    public class ExcelWaterfallOverlayPlugin : _DefaultWaterfallOverlayDefinitionBuilder, IPlugin, IQueryInterface
    {
        /// <summary>
        /// Shared instance, with name, type and priority fixed by the constructor.
        /// </summary>
        public static readonly ExcelWaterfallOverlayPlugin defaultPlugin = new ExcelWaterfallOverlayPlugin();

        public ExcelWaterfallOverlayPlugin()
        {
            PluginName = "ExcelWaterfall";
            PluginType = "Waterfall";
            priority = 10;
        }
          /// <summary>
          /// Two guards return null: plots that are not waterfall definitions, and waterfall plots
          /// whose bar options have connectorLines switched off.
          /// </summary>
          override public IOverlayDefinition _buildWaterfallOverlayDefinition(IPlotDefinition plotDefinition)
        {
            if (!(plotDefinition is IWaterfallPlotDefinition))
            {
                return null;
            }
            if (!plotDefinition._plotConfigOption.bar.connectorLines)
            {
                return null;
            }
            // The line style comes from the same bar options that enabled the connector lines.
            return new _ExcelWaterfallConnectingLineDefinition(plotDefinition, plotDefinition._plotConfigOption.bar.connectorLineStyle) as IOverlayDefinition;
        }

        private string _pluginName;
public string PluginName { get { return _pluginName; } private set { _pluginName = value; } }
private string _pluginType;
public string PluginType { get { return _pluginType; } private set { _pluginType = value; } }
private double _priority;
public double priority { get { return this._priority; } private set { this._priority = value; } }
/// <summary>
/// Overrides the base lookup so that only the plugin and waterfall builder names return this
/// instance; any other name gives null.
/// </summary>
public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IWaterfallOverlayDefinitionBuilder":
                    return this;
                default: return null;
            }
        }
    }
}
