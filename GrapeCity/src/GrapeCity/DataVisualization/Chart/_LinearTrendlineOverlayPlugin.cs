/*
 * Two overlay plugins, one linear and one logarithmic, that build a _TrendlineDefinition for line,
 * bar, area or scatter cartesian plots. The caller passes a plot definition and an option to
 * _buildOverlayDefinition. The plugin accepts either an option that already has the matching
 * trendline interface, or a generic overlay option whose type string names the trendline and which
 * also exposes JSON. In the second case a typed trendline option is rebuilt from that JSON. Any
 * other plot or option gives null, and each class keeps a shared instance in _defaultPlugin.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LinearTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Every instance gets the same fixed name, type and zero priority, and the private setters
        /// keep them from changing afterwards.
        /// </summary>
        public _LinearTrendlineOverlayPlugin()
        {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            this.priority = 0.0d;
        }
        private string pluginName;
        public string PluginName
        {
            get
            {
                return this.pluginName;
            }
            private set
            {
                this.pluginName = value;
            }
        }
        private string pluginType;
        public string PluginType
        {
            get
            {
                return this.pluginType;
            }
            private set
            {
                this.pluginType = value;
            }
        }
        private double priorityValue;
        public double priority
        {
            get
            {
                return this.priorityValue;
            }
            private set
            {
                this.priorityValue = value;
            }
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
        {
            GrapeCity.DataVisualization.Options.ILinearTrendlineOverlayOption linearTrendlineOption = default(GrapeCity.DataVisualization.Options.ILinearTrendlineOverlayOption);
            // Only these four cartesian plot kinds get a trendline. A null plot definition fails
            // every is test, so it reaches the final null return.
            if ((object)plotDefinition is _LineCartesianPlotDefinition || (object)plotDefinition is _BarCartesianPlotDefinition || (object)plotDefinition is _AreaCartesianPlotDefinition || (object)plotDefinition is _ScatterCartesianPlotDefinition)
            {
                // A typed trendline option is checked first and wins, so the type string on it is
                // never consulted.
                if ((object)option is GrapeCity.DataVisualization.Options.ILinearTrendlineOverlayOption)
                {
                    linearTrendlineOption = (GrapeCity.DataVisualization.Options.ILinearTrendlineOverlayOption)option;
                    return new _TrendlineDefinition(plotDefinition, linearTrendlineOption);
                }
                // The type test is an exact, case-sensitive string comparison, so
                // "lineartrendline" does not match. A null option fails the first is test, so the
                // as cast is never dereferenced.
                if ((object)option is GrapeCity.DataVisualization.Options.IOverlayOption && ((object)option as GrapeCity.DataVisualization.Options.IOverlayOption).type == "LinearTrendline")
                {
                    // An overlay option that names this trendline but has no JSON falls through to
                    // null rather than failing.
                    if ((object)option is GrapeCity.DataVisualization.Options.IJsonOption)
                    {
                        // A fresh _LinearTrendlineOverlayPlugin option is constructed from the
                        // JSON of the incoming option, which lets generic configuration reach the
                        // same definition path as a typed option.
                        return new _TrendlineDefinition(plotDefinition, new GrapeCity.DataVisualization.Options._LinearTrendlineOverlayOption(((object)option as GrapeCity.DataVisualization.Options.IJsonOption).json, false));
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Names are matched exactly. Both accepted names return this same object, and any other
        /// name, including null, returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayPlugin")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
        /// <summary>
        /// Set once by the static constructor, which the runtime runs before the first access to
        /// the class.
        /// </summary>
        public readonly static _LinearTrendlineOverlayPlugin _defaultPlugin;
        static _LinearTrendlineOverlayPlugin()
        {
            _defaultPlugin = new _LinearTrendlineOverlayPlugin();
        }
    }
    
    /// <summary>
    /// Mirrors the linear plugin step for step. Only the option interfaces, the option class built
    /// from JSON and the type string "LogarithmicTrendline" differ.
    /// </summary>
    public class _LogarithmicTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public _LogarithmicTrendlineOverlayPlugin()
        {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            this.priority = 0.0d;
        }
        private string pluginName;
        public string PluginName
        {
            get
            {
                return this.pluginName;
            }
            private set
            {
                this.pluginName = value;
            }
        }
        private string pluginType;
        public string PluginType
        {
            get
            {
                return this.pluginType;
            }
            private set
            {
                this.pluginType = value;
            }
        }
        private double priorityValue;
        public double priority
        {
            get
            {
                return this.priorityValue;
            }
            private set
            {
                this.priorityValue = value;
            }
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
        {
            GrapeCity.DataVisualization.Options.ILogarithmicTrendlineOverlayOption logarithmicTrendlineOption = default(GrapeCity.DataVisualization.Options.ILogarithmicTrendlineOverlayOption);
            // Same plot filter as the linear plugin, so a plot of another kind gets null here too.
            if ((object)plotDefinition is _LineCartesianPlotDefinition || (object)plotDefinition is _BarCartesianPlotDefinition || (object)plotDefinition is _AreaCartesianPlotDefinition || (object)plotDefinition is _ScatterCartesianPlotDefinition)
            {
                if ((object)option is GrapeCity.DataVisualization.Options.ILogarithmicTrendlineOverlayOption)
                {
                    logarithmicTrendlineOption = (GrapeCity.DataVisualization.Options.ILogarithmicTrendlineOverlayOption)option;
                    return new _TrendlineDefinition(plotDefinition, logarithmicTrendlineOption);
                }
                // Matches only the exact string "LogarithmicTrendline". A linear type string
                // therefore returns null from this builder.
                if ((object)option is GrapeCity.DataVisualization.Options.IOverlayOption && ((object)option as GrapeCity.DataVisualization.Options.IOverlayOption).type == "LogarithmicTrendline")
                {
                    if ((object)option is GrapeCity.DataVisualization.Options.IJsonOption)
                    {
                        // Builds a _LogarithmicTrendlineOverlayOption from the JSON and hands it
                        // to the same _TrendlineDefinition class that the linear plugin uses.
                        return new _TrendlineDefinition(plotDefinition, new GrapeCity.DataVisualization.Options._LogarithmicTrendlineOverlayOption(((object)option as GrapeCity.DataVisualization.Options.IJsonOption).json, false));
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Answers to the same two interface names as the linear plugin and returns null for
        /// anything else.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayPlugin")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
        /// <summary>
        /// One shared instance per class, created by the static constructor below.
        /// </summary>
        public readonly static _LogarithmicTrendlineOverlayPlugin _defaultPlugin;
        static _LogarithmicTrendlineOverlayPlugin()
        {
            _defaultPlugin = new _LogarithmicTrendlineOverlayPlugin();
        }
    }
}
