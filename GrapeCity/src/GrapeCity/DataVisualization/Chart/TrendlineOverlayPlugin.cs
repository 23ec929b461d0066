namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// Represents the polynomial trendline overlay plugin.
    /// </summary>
    public class _PolynomialTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Gets the default instance of the <see cref="_PolynomialTrendlineOverlayPlugin" />.
        /// </summary>
        public static readonly _PolynomialTrendlineOverlayPlugin _defaultPlugin = new _PolynomialTrendlineOverlayPlugin();

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="_PolynomialTrendlineOverlayPlugin" />.
        /// </summary>
        public _PolynomialTrendlineOverlayPlugin()
        {
            // The name and type are both "Overlay" and match the power plugin, so the two cannot
            // be told apart by these values alone.
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }

        #endregion
        #region public members

        /// <summary>
        /// Generates the trendline overlay definition for specified plot definition and option.
        /// </summary>
        /// <param name="plotDefinition">The specified plot definition.</param>
        /// <param name="option">The specified option.</param>
        /// <param name="pluginOption">The specified plugin option.</param>
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Only these four plot kinds are accepted; the check is by type, so subclasses of them
            // also qualify.
            if (plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition || plotDefinition is _BarCartesianPlotDefinition)
            {
                if (option is IPolynomialTrendlineOverlayOption)
                {
                    // The typed option is checked first, so an option that is both typed and JSON
                    // is used as is and its JSON is never reparsed.
                    return new _TrendlineDefinition(plotDefinition, (IPolynomialTrendlineOverlayOption)option);
                }

                // The JSON path needs all three: an overlay option, the exact case-sensitive type
                // name, and a JSON payload. A matching type name without JSON falls through to
                // null.
                if (option is IOverlayOption && ((IOverlayOption)option).type == "PolynomialTrendline" && option is IJsonOption)
                {
                    return new _TrendlineDefinition(plotDefinition, new _PolynomialTrendlineOverlayOption(((IJsonOption)option).json, false));
                }
            }

            // Null means this plugin does not handle the pair, including every chart kind other
            // than scatter, line, area and bar on x/y axes, so another overlay plugin can be
            // tried.
            return null;
        }

        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        
        /// <summary>
        /// The setter is private and the constructor sets zero, so every instance keeps priority
        /// zero.
        /// </summary>
        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            // Both query names resolve to this same instance; any other name, including null,
            // gives null.
            if (name == "IPlugin" || name == "IOverlayPlugin")
            {
                return this;
            }

            return null;
        }

        #endregion
    }

    /// <summary>
    /// Represents the power trendline overlay plugin.
    /// </summary>
    public class _PowerTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Gets the default instance of the <see cref="_PowerTrendlineOverlayPlugin" />.
        /// </summary>
        public static readonly _PowerTrendlineOverlayPlugin _defaultPlugin = new _PowerTrendlineOverlayPlugin();

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="_PowerTrendlineOverlayPlugin" />.
        /// </summary>
        public _PowerTrendlineOverlayPlugin()
        {
            // Shares its name, type and zero priority with the polynomial plugin.
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }

        #endregion

        #region public members

        /// <summary>
        /// Generates the trendline overlay definition for specified plot definition and option.
        /// </summary>
        /// <param name="plotDefinition">The specified plot definition.</param>
        /// <param name="option">The specified option.</param>
        /// <param name="pluginOption">The specified plugin option.</param>
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            if (plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition || plotDefinition is _BarCartesianPlotDefinition)
            {
                if (option is IPowerTrendlineOverlayOption)
                {
                    return new _TrendlineDefinition(plotDefinition, (IPowerTrendlineOverlayOption)option);
                }

                // Only the type name "PowerTrendline" differs from the polynomial plugin, so the
                // same JSON option is never claimed by both.
                if (option is IOverlayOption && ((IOverlayOption)option).type == "PowerTrendline" && option is IJsonOption)
                {
                    return new _TrendlineDefinition(plotDefinition, new _PowerTrendlineOverlayOption(((IJsonOption)option).json, false));
                }
            }

            return null;
        }

        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        
        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin" || name == "IOverlayPlugin")
            {
                return this;
            }

            return null;
        }

        #endregion
    }
}
