/*
 * Builds a logarithmic trendline overlay definition, following the same steps as the linear
 * trendline plugin but with logarithmic option types. Only bar, line, scatter and area cartesian
 * plots are accepted. A typed logarithmic option is used directly. A generic overlay option with
 * type "LogarithmicTrendline" and JSON content is first converted into a
 * _LogarithmicTrendlineOverlayOption.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _LogarithmicTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; name, type and priority are fixed in the constructor because their
        /// setters are private.
        /// </summary>
        public static readonly _LogarithmicTrendlineOverlayPlugin _defaultPlugin = new _LogarithmicTrendlineOverlayPlugin();
        public _LogarithmicTrendlineOverlayPlugin()
        {
            this.name = "Overlay";
            this.type = "Overlay";
            this.priority = 0;
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Returning null for other plot kinds lets the caller skip this overlay for that plot.
            if (!(plotDefinition is _BarCartesianPlotDefinition
                || plotDefinition is _LineCartesianPlotDefinition
                || plotDefinition is _ScatterCartesianPlotDefinition
                || plotDefinition is _AreaCartesianPlotDefinition))
            {
                return null;
            }
            // The typed interface takes precedence over the JSON path below.
            if (option is ILogarithmicTrendlineOverlayOption)
            {
                ILogarithmicTrendlineOverlayOption logOption = (ILogarithmicTrendlineOverlayOption)option;
                return new _TrendlineDefinition(plotDefinition, logOption);
            }
            // Each of the three tests is required; a mismatched or differently cased type string
            // returns null.
            if (option is IOverlayOption
                && (option as IOverlayOption).type == "LogarithmicTrendline"
                && option is IJsonOption)
            {
                return new _TrendlineDefinition(plotDefinition, new _LogarithmicTrendlineOverlayOption((option as IJsonOption).json, false));
            }
            return null;
        }
        private string _name;
        public string name
        {
            get { return this._name; }
            private set { this._name = value; }
        }
        private string _type;
        public string type
        {
            get { return this._type; }
            private set { this._type = value; }
        }
        private double _priority;
        public double priority
        {
            get { return this._priority; }
            private set { this._priority = value; }
        }
        public IQueryInterface queryInterface(string name)
        {
            // Both names map to this same object; an unknown name returns null rather than
            // throwing.
            switch (name)
            {
                case "IOverlayPlugin":
                case "IPlugin":
                    return this;
            }
            return null;
        }
    }
}
