/*
 * Plugin that turns plot options into error-bar overlay definitions. It acts only on bar, line,
 * scatter and area cartesian plot definitions. A typed error-bar option is used directly. A
 * generic overlay option of type "ErrorBar" that also carries JSON is rewrapped as an
 * _ErrorBarOption. Any other input yields null. Name, type and priority are set once in the
 * constructor, since their setters are private.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    public class _ErrorBarOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance, so callers need not construct their own plugin.
        /// </summary>
        public static readonly _ErrorBarOverlayPlugin _defaultPlugin = new _ErrorBarOverlayPlugin();
        private string pluginName;
        private string pluginType;
        private double priorityValue;
        public _ErrorBarOverlayPlugin()
        {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            this.priority = 0;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // For any other kind of plot definition this plugin returns null, which leaves those
            // plots without error bars.
            if (!(plotDefinition is _BarCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition))
            {
                return null;
            }

            // The typed option is checked first, so the JSON path below is only reached for
            // options that are not IErrorBarOption.
            if (option is IErrorBarOption)
            {
                var errorBarOption = option as IErrorBarOption;
                return new _ErrorBarOverlayDefinition(plotDefinition, errorBarOption);
            }

            if (option is IOverlayOption && (option as IOverlayOption).type == "ErrorBar")
            {
                // An "ErrorBar" overlay option that lacks JSON falls through to null.
                if (option is IJsonOption)
                {
                    return new _ErrorBarOverlayDefinition(plotDefinition, new _ErrorBarOption((option as IJsonOption).json, false));
                }
            }

            return null;
        }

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

        public IQueryInterface queryInterface(string name)
        {
            // The plugin answers to both names with itself. Any other name returns null.
            if (name == "IOverlayPlugin" || name == "IPlugin")
            {
                return this;
            }

            return null;
        }
    }
}
