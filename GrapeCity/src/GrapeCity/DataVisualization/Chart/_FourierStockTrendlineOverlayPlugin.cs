/*
 * Turns Fourier trendline options into trendline overlay definitions, but only for stock plots. A
 * typed IFourierTrendlineOverlayOption is passed straight through, while a JSON-backed overlay
 * option whose type is "FourierTrendline" is rebuilt as a _FourierTrendlineOverlayOption from its
 * JSON. Any other plot or option gives null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _FourierStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin {
        public static readonly _FourierStockTrendlineOverlayPlugin _defaultPlugin = new _FourierStockTrendlineOverlayPlugin();
        public _FourierStockTrendlineOverlayPlugin() {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            // Name, type and priority are assigned only here because their setters are private, so
            // every instance reports "Overlay", "Overlay" and 1.
            this.priority = 1;
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption) {
            // The plot kind is tested before the option, so a Fourier option on a non-stock plot
            // still returns null.
            if(!(plotDefinition is _BaseStockPlotDefinition)) {
                return null;
            }
            if(option is IFourierTrendlineOverlayOption) {
                var trendlineOption = option as IFourierTrendlineOverlayOption;
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, trendlineOption);
            }
            // The type string must equal "FourierTrendline" exactly, case included, and the option
            // must also expose JSON; otherwise null follows.
            if(option is IOverlayOption && (option as IOverlayOption).type == "FourierTrendline" && option is IJsonOption) {
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _FourierTrendlineOverlayOption((option as IJsonOption).json, false));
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
        /// Returns this instance only for "IPlugin" or "IOverlayPlugin"; any other name, null
        /// included, yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if(name == "IPlugin" || name == "IOverlayPlugin") {
                return this;
            }
            return null;
        }
    }
}
