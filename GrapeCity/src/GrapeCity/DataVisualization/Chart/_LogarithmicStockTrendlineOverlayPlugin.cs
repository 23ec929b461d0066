using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// This is the Logarithmic Trendline overlay plugin class.
    /// </summary>
    public class _LogarithmicStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _LogarithmicStockTrendlineOverlayPlugin _defaultPlugin = new _LogarithmicStockTrendlineOverlayPlugin();

        // Plugin friendly name
        private string _name;

        // Plugin unique type
        private string _type;

        // Plugin priority used to sort all plugins
        private double _priority;

        public _LogarithmicStockTrendlineOverlayPlugin()
        {
            // Name and type are both "Overlay", so this plugin is found by type alongside every
            // other overlay plugin and told apart by priority.
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 1;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Only stock plots get this overlay; any other plot definition yields null so another
            // builder can handle it.
            if (!(plotDefinition is _BaseStockPlotDefinition))
            {
                return null;
            }

            // Typed settings are checked first, so an option that is both typed and JSON is used
            // as given rather than parsed again.
            if (option is ILogarithmicTrendlineOverlayOption)
            {
                var logarithmicOption = option as ILogarithmicTrendlineOverlayOption;
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, logarithmicOption);
            }

            // JSON settings are accepted only when the overlay type is exactly
            // "LogarithmicTrendline"; the comparison is case-sensitive, and any other type falls
            // through to null.
            if (option is IOverlayOption && (option as IOverlayOption).type == "LogarithmicTrendline" && option is IJsonOption)
            {
                var json = (option as IJsonOption).json;
                // The second argument to the option constructor is passed as false for every
                // JSON-built overlay here.
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _LogarithmicTrendlineOverlayOption(json, false));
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
        /// Answers for both "IPlugin" and "IOverlayPlugin" with this same instance; any other name
        /// returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin") return this;
            if (name == "IOverlayPlugin") return this;
            return null;
        }
    }
}
