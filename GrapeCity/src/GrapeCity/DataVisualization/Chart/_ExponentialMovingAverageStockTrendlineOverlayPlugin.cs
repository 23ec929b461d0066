namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
#if MobileUWP || MinimumChart3DSupport || MobileChart3D
#else
    public class _ExponentialMovingAverageStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IPlugin
    {
        public _ExponentialMovingAverageStockTrendlineOverlayPlugin()
        {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            priority = 1;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            if (plotDefinition is _BaseStockPlotDefinition)
            {
                if (option is IExponentialMovingAverageTrendlineOverlayOption)
                {
                    var _option = option as IExponentialMovingAverageTrendlineOverlayOption;
                    return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, _option);
                }
                else if (option is IOverlayOption && (option as IOverlayOption).type == "ExponentialMovingAverageTrendline" && option is IJsonOption)
                {
                    return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _ExponentialMovingAverageTrendlineOverlayOption((option as IJsonOption).json, false));
                }
            }

            return null;
        }

        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public static readonly _ExponentialMovingAverageStockTrendlineOverlayPlugin _defaultPlugin = new _ExponentialMovingAverageStockTrendlineOverlayPlugin();
        public double priority { get; private set; }
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IOverlayPlugin":
                    return this;
            }
            return null;
        }
    }
#endif
}
