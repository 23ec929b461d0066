/*
 * Turns exponential trendline options into trendline overlay definitions for stock plots only. A
 * typed IExponentialTrendlineOverlayOption is used as is, while a JSON-backed overlay option whose
 * type is "ExponentialTrendline" is first rewrapped as an _ExponentialTrendlineOverlayOption.
 * Every other plot or option gives null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _ExponentialStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin {
        public static readonly _ExponentialStockTrendlineOverlayPlugin _defaultPlugin = new _ExponentialStockTrendlineOverlayPlugin();
        public _ExponentialStockTrendlineOverlayPlugin() {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            // Name, type and priority are set only here, since their setters are private, so they
            // stay fixed for the life of the instance.
            this.priority = 1;
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption) {
            // Checked first, so even a matching option on a non-stock plot yields null.
            if(!(plotDefinition is _BaseStockPlotDefinition)) {
                return null;
            }
            if(option is IExponentialTrendlineOverlayOption) {
                var trendlineOption = option as IExponentialTrendlineOverlayOption;
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, trendlineOption);
            }
            // The type compare is exact and case-sensitive, and an option with that type but no
            // JSON falls through to null.
            if(option is IOverlayOption && (option as IOverlayOption).type == "ExponentialTrendline" && option is IJsonOption) {
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _ExponentialTrendlineOverlayOption(((option as IJsonOption).json), false));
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
        /// Only "IPlugin" and "IOverlayPlugin" return this instance; any other name, null included,
        /// returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if(name == "IPlugin" || name == "IOverlayPlugin") {
                return this;
            }
            return null;
        }
    }
}
