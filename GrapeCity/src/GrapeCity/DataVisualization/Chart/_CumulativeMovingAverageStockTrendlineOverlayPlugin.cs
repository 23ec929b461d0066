using System;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Provides a plugin to build an Overlay of type 'CumulativeMovingAverageTrendline' for a 'Stock' chart.
    /// </summary>
    public class _CumulativeMovingAverageStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Default plugin.
        /// </summary>
        static public readonly _CumulativeMovingAverageStockTrendlineOverlayPlugin _defaultPlugin = new _CumulativeMovingAverageStockTrendlineOverlayPlugin();

        /// <summary>
        /// Constructor method.
        /// </summary>
        public _CumulativeMovingAverageStockTrendlineOverlayPlugin()
        {
            // Name and type are both "Overlay"; lookup goes by these values together with the
            // priority.
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 1;
        }

        /// <summary>
        /// Builds the 'CumulativeMovingAverageTrendline' overlay definition for a plot definition.
        /// </summary>
        /// <param name="plotDefinition">Plot definition.</param>
        /// <param name="option">Configuration option.</param>
        /// <param name="pluginOption">Plugin option.</param>
        public IOverlayDefinition? _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption) {
            // Only stock plot definitions get this overlay; any other plot yields null so another
            // plugin can handle it.
            if (plotDefinition is not _BaseStockPlotDefinition _plotDefinition) {
				return null;
			}

			// A typed option is used directly; a generic overlay option is accepted only when its
			// type string matches exactly.
			if (option is ICumulativeMovingAverageTrendlineOverlayOption trendlineOption) {
				return new _StockTrendlineOverlayDefinition(_plotDefinition, trendlineOption);
			}
			else if (option is IOverlayOption overlayOption) {

				// Needs the raw JSON to rebuild a typed trendline option; without it the option is
				// ignored.
				if(overlayOption.type == "CumulativeMovingAverageTrendline" && option is IJsonOption jsonOption) {
					return new _StockTrendlineOverlayDefinition(_plotDefinition, new _CumulativeMovingAverageTrendlineOverlayOption(jsonOption.json, false));
				}
			}

            return null;
        }

        /// <summary>
        /// Name of the plugin.
        /// </summary>
        public string? PluginName { get; private set; }

        /// <summary>
        /// Type of the plugin.
        /// </summary>
        public string? PluginType { get; private set; }

        /// <summary>
        /// Priority of the plugin.
        /// </summary>
        public double priority { get; private set; }

        /// <summary>
        /// Gets an IPlugin interface or a derived interface.
        /// </summary>
        /// <param name="name">Name of the plugin.</param>
        public IQueryInterface? queryInterface(string name) {
            // Both the general plugin name and the overlay plugin name return this same instance;
            // any other name returns null.
            if(name == "IPlugin") {
                return this;
            }
            else if(name == "IOverlayPlugin") {
                return this;
            }
            else {
                return null;
            }
        }
    }
}
