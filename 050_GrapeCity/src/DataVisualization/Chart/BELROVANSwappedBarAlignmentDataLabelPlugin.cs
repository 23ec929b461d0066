/*
 * Builds data-label definitions only for bar plots drawn with swapped axes and only for labels
 * scoped to data points. Any other case returns null, so the label is not built by this plugin.
 * The plugin's arguments are used directly when they already have the typed option form. Otherwise
 * their raw JSON is wrapped in an overlay option. queryInterface exposes the builder and plugin
 * roles by name.
 */
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Default swapped bar alignment data label plugin
    /// </summary>
    public class BELROVANSwappedBarAlignmentDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Default instance of BELROVANSwappedBarAlignmentDataLabelPlugin
        /// </summary>
        public static readonly BELROVANSwappedBarAlignmentDataLabelPlugin defaultPlugin = new BELROVANSwappedBarAlignmentDataLabelPlugin();

        /// <summary>
        /// Fixes the plugin's identity: its name, the type "DataLabelPlugin" and a priority of 10.
        /// </summary>
        public BELROVANSwappedBarAlignmentDataLabelPlugin()
        {
            this.name = "BELROVANSwappedBarAlignment";
            this.type = "DataLabelPlugin";
            this.priority = 10;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Each guard returns null as soon as the plugin does not apply. With no plugin option
        /// configured, nothing is built, even for a swapped bar plot.
        /// </summary>
        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, Options.IPlotConfigTextOption option, Options.IConfigPluginOption pluginOption)
        {
            if (option.scope != "DataPoint")
            {
                return null;
            }

            if (pluginOption == null)
            {
                return null;
            }

            // Both conditions must hold: a "Bar" plot without swapAxes, or a swapped plot of
            // another type, returns null.
            if (plotDefinition._getType() != "Bar" || !plotDefinition._plotConfigOption.swapAxes)
            {
                return null;
            }

            Options.IOption pluginArguments = pluginOption.arguments;
            Options.IGCESSwappedBarAlignmentDataLabelOption belrovanSwappedBarAlignmentDataLabelOption;
            // Typed arguments are reused as they are. Untyped or missing arguments go to the
            // overlay option as JSON, or as a null JsonElement when there are no arguments.
            if (pluginArguments is Options.IGCESSwappedBarAlignmentDataLabelOption)
            {
                belrovanSwappedBarAlignmentDataLabelOption = (Options.IGCESSwappedBarAlignmentDataLabelOption)pluginArguments;
            }
            else
            {
                belrovanSwappedBarAlignmentDataLabelOption = new Options._BELROVANSwappedBarAlignmentDataLabelOverlayOption(
                    pluginArguments != null ? pluginArguments.option() : default(JsonElement?), false);
            }

            // This checks the plugin argument's own scope, separate from the text option's scope
            // checked first. Both must equal "DataPoint".
            if (belrovanSwappedBarAlignmentDataLabelOption.scope != "DataPoint")
            {
                return null;
            }

            return new _BelrovanSwappedBarAlignmentDataLabelDefinition(plotDefinition, belrovanSwappedBarAlignmentDataLabelOption);
        }

        /// <summary>
        /// Matching is an exact string comparison, so any other interface name yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IDataLabelDefinitionBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
