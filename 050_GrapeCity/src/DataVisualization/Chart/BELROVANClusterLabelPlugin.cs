/*
 * Provides a data label plugin that builds cluster-scoped label definitions. The host calls
 * _buildDataLabelDefinition with a plot, a text option and plugin options. A chain of guards
 * returns null for anything it does not handle. The plugin arguments are then turned into a label
 * option, and a cluster label definition is built for the plot. queryInterface lets the host find
 * this instance as a builder or plugin.
 */
using GrapeCity.DataVisualization;
using System.Text.Json;
using GrapeCity.DataVisualization.Common;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// gcesclusterlabel plugin.
    /// </summary>
    public class BELROVANClusterLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        private string _name;
        private string _type;
        private double _priority;

        /// <summary>
        /// default plugin instance.
        /// </summary>
        public static readonly BELROVANClusterLabelPlugin defaultPlugin = new BELROVANClusterLabelPlugin();

        /// <summary>
        /// gcesclusterlabel plugin constructor.
        /// </summary>
        public BELROVANClusterLabelPlugin()
        {
            // Fixed identity values; the private setters keep them unchanged after construction.
            this.name = "BELROVANClusterLabel";
            this.type = "DataLabelPlugin";
            this.priority = 10;
        }

        public string name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public string type
        {
            get { return _type; }
            private set { _type = value; }
        }

        public double priority
        {
            get { return _priority; }
            private set { _priority = value; }
        }

        /// <summary>
        /// buildDataLabelDefinition interface
        /// </summary>
        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            // The text option's scope is checked first, so non-cluster labels never reach the
            // argument parsing below.
            if (option.scope != "Cluster")
            {
                return null;
            }

            if (pluginOption == null)
            {
                return null;
            }

            // Map, Candlestick and HighLowOpenClose plots get no cluster labels, so null is
            // returned for them.
            if (plotDefinition._getType() == "Map")
            {
                return null;
            }

            if (plotDefinition._getType() == "Candlestick")
            {
                return null;
            }

            if (plotDefinition._getType() == "HighLowOpenClose")
            {
                return null;
            }

            IOption option1 = pluginOption.arguments;

            IGCESDataLabelOption cfg;
            // Arguments that already implement the label option are used as they are. Otherwise
            // their raw JSON is wrapped in _BELROVANDataLabelOption, and missing arguments give a
            // null element.
            if (option1 is IGCESDataLabelOption)
            {
                cfg = option1 as IGCESDataLabelOption;
            }
            else
            {
                JsonElement? option_1;
                if (option1 != null)
                {
                    option_1 = option1.option();
                }
                else
                {
                    option_1 = null;
                }

                cfg = new _BELROVANDataLabelOption(option_1, false);
            }

            // The scope is checked again on the parsed plugin config. Both the text option and the
            // plugin arguments must say "Cluster" before a definition is built.
            if (cfg.scope == "Cluster")
            {
                return new _BelrovanBarCartesianClusterDataLabelDefinition(plotDefinition, cfg);
            }
            else return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Only these two names resolve to this instance; any other name, including
            // "IQueryInterface", gives null.
            if (name == "IDataLabelDefinitionBuilder" || name == "IPlugin")
            {
                return this;
            }

            return null;
        }
    }
}
