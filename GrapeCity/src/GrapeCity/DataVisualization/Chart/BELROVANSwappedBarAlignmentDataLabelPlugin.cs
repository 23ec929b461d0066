/*
 * Builds data labels for bar plots drawn with swapped axes, and only for labels whose scope is
 * "DataPoint". The builder turns down any request that fails one of its checks by returning null;
 * otherwise it reads the plugin's arguments as a typed option and wraps them with the plot in a
 * label definition. queryInterface hands the plugin out under its builder and plugin interface
 * names.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Class for ces swapped bar alignment plugin.
    /// </summary>
    public class BELROVANSwappedBarAlignmentDataLabelPlugin : IDataLabelDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// Default swapped bar alignment plugin.
        /// </summary>
        public static readonly BELROVANSwappedBarAlignmentDataLabelPlugin defaultPlugin = new BELROVANSwappedBarAlignmentDataLabelPlugin();

        /// <summary>
        /// Constructor.
        /// </summary>
        public BELROVANSwappedBarAlignmentDataLabelPlugin()
        {
            PluginName = "BELROVANSwappedBarAlignment";
            PluginType = "DataLabelPlugin";
            // This builder reports priority 10, while the size legend initializer builder reports
            // 0.
            priority = 10;
        }

        /// <summary>
        /// The checks run in order, and the first failure returns null. The text option must be
        /// data-point scoped, plugin options must be present, the plot type must be "Bar", and the
        /// plot config must have swapAxes set.
        /// </summary>
        public IDataLabelDefinition _buildDataLabelDefinition(
            IPlotDefinition plotDefinition,
            IPlotConfigTextOption option,
            IConfigPluginOption pluginOption)
        {
            if (option.scope != "DataPoint")
            {
                return null;
            }

            if (pluginOption == null)
            {
                return null;
            }

            if (plotDefinition._getType() != "Bar")
            {
                return null;
            }

            if (!plotDefinition._plotConfigOption.swapAxes)
            {
                return null;
            }

            // Arguments that already implement the typed option interface are used as they are.
            // Anything else, including null arguments, is wrapped from its JSON form.
            IOption pluginArguments = pluginOption.arguments;
            IGCESSwappedBarAlignmentDataLabelOption arguments1;
            if (pluginArguments is IGCESSwappedBarAlignmentDataLabelOption)
            {
                arguments1 = (IGCESSwappedBarAlignmentDataLabelOption)pluginArguments;
            }
            else
            {
                // When the plugin has no arguments, a null JsonElement is passed to the option
                // constructor.
                JsonElement? arguments = pluginArguments != null ? pluginArguments.option() : null;
                arguments1 = new _BELROVANSwappedBarAlignmentDataLabelOverlayOption(arguments, false);
            }

            // This checks the scope held in the plugin arguments, which is separate from the text
            // option's scope checked first. Both must be "DataPoint" to get a definition.
            if (arguments1.scope == "DataPoint")
            {
                return new _BelrovanSwappedBarAlignmentDataLabelDefinition(plotDefinition, arguments1);
            }

            return null;
        }

        /// <summary>
        /// Gets or sets name of override type.
        /// </summary>
        public string PluginName { get; private set; }
        /// <summary>
        /// Gets type.
        /// </summary>
        public string PluginType { get; private set; }
        /// <summary>
        /// Gets plugin priority.
        /// </summary>
        public double priority { get; private set; }

        /// <summary>
        /// Returns this instance for "IDataLabelDefinitionBuilder" or "IPlugin". Any other name,
        /// including null, falls through to default and returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IDataLabelDefinitionBuilder":
                case "IPlugin":
                    return this;
                default:
                    return null;
            }
        }
    }
}
