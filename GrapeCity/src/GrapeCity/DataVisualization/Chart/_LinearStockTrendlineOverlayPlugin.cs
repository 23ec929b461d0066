/*
 * Turns linear trendline options into trendline overlay definitions, accepting stock plots only. A
 * typed ILinearTrendlineOverlayOption is handed over directly, while a JSON-backed overlay option
 * whose type is "LinearTrendline" is first rebuilt as a _LinearTrendlineOverlayOption. Any other
 * plot or option results in null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _LinearStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin {
        public static readonly _LinearStockTrendlineOverlayPlugin _defaultPlugin = new _LinearStockTrendlineOverlayPlugin();
        public _LinearStockTrendlineOverlayPlugin() {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            // These three values are written only here, as their setters are private, so they
            // cannot change after construction.
            this.priority = 1;
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption) {
            // Tested ahead of the option, so a linear option on a plot that is not a
            // _BaseStockPlotDefinition still gives null.
            if(!(plotDefinition is _BaseStockPlotDefinition)) {
                return null;
            }
            if(option is ILinearTrendlineOverlayOption) {
                var trendlineOption = option as ILinearTrendlineOverlayOption;
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, trendlineOption);
            }
            // Matching on "LinearTrendline" is exact and case-sensitive, and without JSON a
            // matching type still ends in null.
            if(option is IOverlayOption && (option as IOverlayOption).type == "LinearTrendline" && option is IJsonOption) {
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _LinearTrendlineOverlayOption((option as IJsonOption).json, false));
            }
            return null;
        }
        string pluginName;
        public string PluginName {
            get {
                return pluginName;
            }
            private set {
                pluginName = value;
            }
        }
        string pluginType;
        public string PluginType {
            get {
                return pluginType;
            }
            private set {
                pluginType = value;
            }
        }
        double priorityValue;
        public double priority {
            get {
                return priorityValue;
            }
            private set {
                priorityValue = value;
            }
        }
        /// <summary>
        /// Answers this instance only for "IPlugin" or "IOverlayPlugin"; every other name, null
        /// included, gets null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if(name == "IPlugin" || name == "IOverlayPlugin") {
                return this;
            }
            return null;
        }
    }
}
