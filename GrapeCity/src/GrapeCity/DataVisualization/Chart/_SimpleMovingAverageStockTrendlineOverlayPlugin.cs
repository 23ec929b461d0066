/*
 * Builds stock trendline overlay definitions for simple moving average options and acts as a
 * plugin named and typed "Overlay" with priority 1. _buildOverlayDefinition first requires a stock
 * plot definition. It then either uses a typed simple moving average option as is, or takes a
 * generic overlay option typed "MovingAverageTrendline" that carries JSON and wraps it in a
 * _SimpleMovingAverageTrendlineOverlayOption. Every other case returns null. queryInterface hands
 * back this instance for the two plugin interface names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SimpleMovingAverageStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// Single shared instance with fixed name, type and priority.
        /// </summary>
        public static readonly _SimpleMovingAverageStockTrendlineOverlayPlugin _defaultPlugin = new _SimpleMovingAverageStockTrendlineOverlayPlugin();

        public _SimpleMovingAverageStockTrendlineOverlayPlugin()
        {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            this.priority = 1;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Non-stock plots return null at once, whatever the option.
            if (!(plotDefinition is _BaseStockPlotDefinition))
            {
                return null;
            }
            // Typed options are checked before the generic overlay form, so they skip the
            // type-string test.
            if(option is ISimpleMovingAverageTrendlineOverlayOption)
            {
                ISimpleMovingAverageTrendlineOverlayOption simpleMovingAverageTrendlineOverlayOption = option as ISimpleMovingAverageTrendlineOverlayOption;
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, simpleMovingAverageTrendlineOverlayOption);
            }
            if(option is IOverlayOption)
            {
                IOverlayOption overlayOption = option as IOverlayOption;
                // The expected type string is "MovingAverageTrendline", compared case-sensitively,
                // and the option must also implement IJsonOption; a mismatch on either returns
                // null.
                if (overlayOption.type == "MovingAverageTrendline" && option is IJsonOption)
                {
                    return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _SimpleMovingAverageTrendlineOverlayOption((option as IJsonOption).json, false));
                }
            }
            return null;
        }

        #region IPlugin
        string _pluginName;

        public string PluginName
        {
            get { return this._pluginName; }
            private set { _pluginName = value; }
        }

        string _pluginType;

        public string PluginType
        {
            get { return this._pluginType; }
            private set { _pluginType = value; }
        }

        double _priority;

        public double priority
        {
            get { return this._priority; }
            private set { this._priority = value; }
        }

        public IQueryInterface queryInterface(string name)
        {
            // Only these two exact names return the instance; anything else, including other
            // casing, gets null.
            if(name == "IPlugin" || name == "IOverlayPlugin")
            {
                return this;
            }
            return null;
        }
        #endregion

    }
}
