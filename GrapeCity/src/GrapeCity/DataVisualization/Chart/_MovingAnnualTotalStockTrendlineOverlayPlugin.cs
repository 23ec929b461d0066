using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// This is the Moving Annual Total Trendline overlay plugin class.
    /// </summary>
    public class _MovingAnnualTotalStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _MovingAnnualTotalStockTrendlineOverlayPlugin _defaultPlugin = new _MovingAnnualTotalStockTrendlineOverlayPlugin();

        // Plugin friendly name
        private string _name;

        // Plugin unique type
        private string _type;

        // Plugin priority used to sort all plugins
        private double _priority;

        public _MovingAnnualTotalStockTrendlineOverlayPlugin()
        {
            // Shares the "Overlay" name and type with the logarithmic plugin, so the two are
            // distinguished only by priority, which is 1 for both.
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 1;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Non-stock plots return null so this builder never attaches a trend line to other
            // plot kinds.
            if (!(plotDefinition is _BaseStockPlotDefinition))
            {
                return null;
            }

            // Typed settings win over JSON settings when an option supplies both.
            if (option is IMovingAnnualTotalTrendlineOverlayOption)
            {
                var movingAnnualTotalOption = option as IMovingAnnualTotalTrendlineOverlayOption;
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, movingAnnualTotalOption);
            }

            // JSON settings are used only when the overlay type is exactly
            // "MovingAnnualTotalTrendline"; the match is case-sensitive, and anything else returns
            // null.
            if (option is IOverlayOption && (option as IOverlayOption).type == "MovingAnnualTotalTrendline" && option is IJsonOption)
            {
                var json = (option as IJsonOption).json;
                // The JSON-built option gets false as its second argument, the same as in the
                // logarithmic plugin.
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _MovingAnnualTotalTrendlineOverlayOption(json, false));
            }
            return null;
        }

        /// <summary>
        /// A friendly name of this plugin.
        /// </summary>
        public string PluginName
        {
            get
            {
                return _name;
            }

            private set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Unique type of this plugin. The type is the identifier of this plugin.
        /// </summary>
        public string PluginType
        {
            get
            {
                return _type;
            }

            private set
            {
                _type = value;
            }
        }

        /// <summary>
        /// The priority of this plugin is used to get the right plugin from the list of plugins with the same type. 
        /// </summary>
        public double priority
        {
            get
            {
                return _priority;
            }

            private set
            {
                _priority = value;
            }
        }

        /// <summary>
        /// Exposes itself under both plugin interface names and returns null for any other name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin") return this;
            if (name == "IOverlayPlugin") return this;
            return null;
        }
    }
}
