/*
 * Turns plugin arguments into a multi-functional data label definition for labels scoped to data
 * points. A caller gets this plugin as "IDataLabelDefinitionBuilder" through queryInterface and
 * then calls _buildDataLabelDefinition, which returns null when the label is not point-scoped.
 */
using GrapeCity.DataVisualization.Options;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public class MultiFunctionalDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance, created once by the static constructor.
        /// </summary>
        public static readonly MultiFunctionalDataLabelPlugin defaultPlugin;

        static MultiFunctionalDataLabelPlugin()
        {
            defaultPlugin = new MultiFunctionalDataLabelPlugin();
        }

        public MultiFunctionalDataLabelPlugin()
        {
            this.PluginName = "MultiFunctional";
            this.PluginType = "DataLabelPlugin";
            this.priority = 10.0;
        }

        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            if (option.scope != "DataPoint")
            {
                return null;
            }

            if (pluginOption == null)
            {
                return null;
            }

            // Arguments that already implement the multi-functional option are used as they are.
            // Anything else, including null, is wrapped in an overlay option built from its raw
            // option value.
            IOption value = pluginOption.arguments;

            IMultiFunctionalDataLabelOption opt;
            if (value is IMultiFunctionalDataLabelOption)
            {
                opt = (IMultiFunctionalDataLabelOption)value;
            }
            else
            {
                opt = new _MultiFunctionalDataLabelOverlayOption(value?.option(), false);
            }

            // The scope is checked again on the resolved option, so both the text option and the
            // plugin arguments must be "DataPoint".
            if (opt.scope != "DataPoint")
            {
                return null;
            }

            return new _MultiFunctionalDataLabelDefinition(plotDefinition, opt);
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Only "IPlugin" and "IDataLabelDefinitionBuilder" resolve to this instance; any other
        /// name, "IQueryInterface" included, gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IDataLabelDefinitionBuilder":
                    return this;
            }

            return null;
        }
    }
}
