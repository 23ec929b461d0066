/*
 * Builds weighted-moving-average trendline overlay definitions for stock plots. A non-stock plot
 * definition yields null. A typed weighted-moving-average option is used directly, while a generic
 * overlay option typed "WeightedMovingAverageTrendline" with JSON is first rebuilt into that
 * option. Both paths create a stock trendline overlay definition.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using Debug = System.Diagnostics.Debug;

namespace GrapeCity.DataVisualization.Chart {
	public class _WeightedMovingAverageStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin{
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption) {

            if (!(plotDefinition is _BaseStockPlotDefinition)) {
                return null;
            }

            if (option is IWeightedMovingAverageTrendlineOverlayOption) {
                var trendlineOption = option as IWeightedMovingAverageTrendlineOverlayOption;
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, trendlineOption);
            } else if (option is IOverlayOption && ((option as IOverlayOption).type == "WeightedMovingAverageTrendline") && option is IJsonOption) {
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _WeightedMovingAverageTrendlineOverlayOption((option as IJsonOption).json));
            }

            return null;
        }

        /// <summary>
        /// Shared instance created once by the static constructor.
        /// </summary>
        public static readonly _WeightedMovingAverageStockTrendlineOverlayPlugin _defaultPlugin;

        static _WeightedMovingAverageStockTrendlineOverlayPlugin() {
            _defaultPlugin = new _WeightedMovingAverageStockTrendlineOverlayPlugin();
        }

        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }

		public _WeightedMovingAverageStockTrendlineOverlayPlugin() {
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 1;
        }

        /// <summary>
        /// Only "IPlugin" and "IOverlayPlugin" return this instance; other names return null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            switch (name) {
                case "IPlugin": {
                    return this;
                }

                case "IOverlayPlugin": {
                    return this;
                }

                default: {
                    return null;
                }
            }
        }
    }
}
