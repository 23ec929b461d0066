/*
 * Builds stock trendline overlay definitions for polynomial trendline options and registers itself
 * as a plugin named and typed "Overlay" with priority 1. _buildOverlayDefinition accepts two forms
 * of option. One is an already typed polynomial option. The other is a generic overlay option
 * whose type string is "PolynomialTrendline" and which carries JSON, which is wrapped in a
 * _PolynomialTrendlineOverlayOption. Any other plot definition or option yields null.
 * queryInterface returns the same instance for the plugin and overlay-plugin interface names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PolynomialStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// Shared instance; its name, type and priority are fixed in the constructor and have
        /// private setters.
        /// </summary>
        public static readonly _PolynomialStockTrendlineOverlayPlugin _defaultPlugin = new _PolynomialStockTrendlineOverlayPlugin();

        public _PolynomialStockTrendlineOverlayPlugin()
        {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            this.priority = 1;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Plots other than stock plot definitions get null before the option is inspected.
            if (!(plotDefinition is _BaseStockPlotDefinition))
            {
                return null;
            }
            // The typed option is checked first, so it is used directly even when it also
            // implements IOverlayOption.
            if(option is IPolynomialTrendlineOverlayOption)
            {
                IPolynomialTrendlineOverlayOption polynomialTrendlineOverlayOption = option as IPolynomialTrendlineOverlayOption;
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, polynomialTrendlineOverlayOption);
            }
            if(option is IOverlayOption)
            {
                IOverlayOption overlayOption = option as IOverlayOption;
                // The type must equal "PolynomialTrendline" exactly (case-sensitive), and the
                // option must also expose JSON; otherwise control falls through to null.
                if (overlayOption.type == "PolynomialTrendline" && option is IJsonOption)
                {
                    return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _PolynomialTrendlineOverlayOption((option as IJsonOption).json, false));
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
            // Any name other than these two exact strings gets null.
            if(name == "IPlugin" || name == "IOverlayPlugin")
            {
                return this;
            }
            return null;
        }
        #endregion

    }
}
