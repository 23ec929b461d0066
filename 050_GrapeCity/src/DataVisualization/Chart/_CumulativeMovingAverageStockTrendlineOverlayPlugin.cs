    /*
     * Turns an overlay option into a trendline overlay definition for stock plots, and returns
     * null whenever the plot isn't a stock plot or the option isn't a cumulative moving average
     * trendline. A typed trendline option is used directly. A generic overlay option whose type
     * string matches is accepted only if it also carries JSON, which is rewrapped as a typed
     * option before the same definition is built. The plugin answers queries for two interface
     * names and keeps a shared default instance.
     */
    using GrapeCity.DataVisualization.Options;
    using System;

    namespace GrapeCity.DataVisualization.Chart
    {
        public class _CumulativeMovingAverageStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
        {
            public _CumulativeMovingAverageStockTrendlineOverlayPlugin()
            {
                this.name = "Overlay";
                this.type = "Overlay";
                this.priority = 1D;
            }
            public IOverlayDefinition _buildOverlayDefinition(
                IPlotDefinition plotDefinition,
                IOption option,
                IConfigPluginOption pluginOption
            )
            {
                // This check runs first, so a matching option on any other plot kind still yields
                // null.
                if (!(plotDefinition is _BaseStockPlotDefinition))
                {
                    return null;
                }
                if (option is ICumulativeMovingAverageTrendlineOverlayOption)
                {
                    ICumulativeMovingAverageTrendlineOverlayOption cumulativeMovingAverageTrendlineOverlayOption = option as ICumulativeMovingAverageTrendlineOverlayOption;
                    return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, cumulativeMovingAverageTrendlineOverlayOption);
                }
                // The type string must match exactly, so "cumulativeMovingAverageTrendline" with a
                // lowercase first letter yields null.
                if (!(option is IOverlayOption) || (option as IOverlayOption).type != "CumulativeMovingAverageTrendline")
                {
                    return null;
                }
                if (!(option is IJsonOption))
                {
                    return null;
                }
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _CumulativeMovingAverageTrendlineOverlayOption((option as IJsonOption).json, false));
            }
            public String name { get; private set; }
            public String type { get; private set; }
            public double priority { get; private set; }
            public IQueryInterface queryInterface(String name)
            {
                if (name == "IOverlayPlugin" || name == "IPlugin")
                {
                    return this;
                }
                return null;
            }
            public static readonly _CumulativeMovingAverageStockTrendlineOverlayPlugin _defaultPlugin = new _CumulativeMovingAverageStockTrendlineOverlayPlugin();
        }
    }
