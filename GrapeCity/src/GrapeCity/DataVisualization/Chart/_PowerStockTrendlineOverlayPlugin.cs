/*
 * Builds stock trendline overlay definitions for power trendline options and exposes itself as an
 * "Overlay" plugin with priority 1. A typed power trendline option is wrapped directly. A generic
 * overlay option is accepted only when its type string is "PowerTrendline" and it carries JSON,
 * which becomes a new _PowerTrendlineOverlayOption. A non-stock plot definition returns null, as
 * does any other option. The same instance answers queryInterface for the plugin and
 * overlay-plugin names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PowerStockTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// Ready-made instance; the instance only holds the plugin name, type and priority, all set
        /// in the constructor.
        /// </summary>
        public static readonly _PowerStockTrendlineOverlayPlugin _defaultPlugin = new _PowerStockTrendlineOverlayPlugin();

        public _PowerStockTrendlineOverlayPlugin()
        {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            this.priority = 1;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // The plot must be a _BaseStockPlotDefinition, since the resulting definition is built
            // from it by cast.
            if (!(plotDefinition is _BaseStockPlotDefinition))
            {
                return null;
            }
            // A typed power option wins over the generic path because it is tested first.
            if(option is IPowerTrendlineOverlayOption)
            {
                IPowerTrendlineOverlayOption powerTrendlineOverlayOption = option as IPowerTrendlineOverlayOption;
                return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, powerTrendlineOverlayOption);
            }
            if(option is IOverlayOption)
            {
                IOverlayOption overlayOption = option as IOverlayOption;
                // Both conditions are required: an overlay typed "PowerTrendline" without JSON, or
                // one with another type, returns null.
                if (overlayOption.type == "PowerTrendline" && option is IJsonOption)
                {
                    return new _StockTrendlineOverlayDefinition(plotDefinition as _BaseStockPlotDefinition, new _PowerTrendlineOverlayOption((option as IJsonOption).json, false));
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
            // The comparison is exact and case-sensitive; other names return null.
            if(name == "IPlugin" || name == "IOverlayPlugin")
            {
                return this;
            }
            return null;
        }
        #endregion

    }
}
