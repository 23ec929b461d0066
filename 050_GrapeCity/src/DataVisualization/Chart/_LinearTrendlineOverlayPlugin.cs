/*
 * Builds a linear trendline overlay definition for bar, line, scatter and area cartesian plots,
 * and answers interface queries for the plugin system. _buildOverlayDefinition first filters on
 * the plot definition's type. It then accepts either a typed linear trendline option or a generic
 * overlay option tagged "LinearTrendline" that carries JSON. In both cases it wraps the option
 * with the plot in a _TrendlineDefinition.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _LinearTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _LinearTrendlineOverlayPlugin _defaultPlugin = new _LinearTrendlineOverlayPlugin();
        public _LinearTrendlineOverlayPlugin()
        {
            this.name = "Overlay";
            this.type = "Overlay";
            this.priority = 0;
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Any other plot definition type returns null, so this builder does not apply to it.
            if (!(
                plotDefinition is _BarCartesianPlotDefinition
                || plotDefinition is _LineCartesianPlotDefinition
                || plotDefinition is _ScatterCartesianPlotDefinition
                || plotDefinition is _AreaCartesianPlotDefinition))
            {
                return null;
            }
            // The typed option is checked first, so an option that also carries JSON keeps its
            // typed form rather than being rebuilt.
            if (option is ILinearTrendlineOverlayOption)
            {
                ILinearTrendlineOverlayOption linear = (ILinearTrendlineOverlayOption)option;
                return new _TrendlineDefinition(plotDefinition, linear);
            }
            // All three tests must pass; a "LinearTrendline" overlay option without JSON falls
            // through to null, and the string comparison is case-sensitive.
            if (option is IOverlayOption
                && (option as IOverlayOption).type == "LinearTrendline"
                && option is IJsonOption)
            {
                return new _TrendlineDefinition(plotDefinition, new _LinearTrendlineOverlayOption((option as IJsonOption).json, false));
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
            // Returns this instance for either name; any other name, including null, yields null.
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
