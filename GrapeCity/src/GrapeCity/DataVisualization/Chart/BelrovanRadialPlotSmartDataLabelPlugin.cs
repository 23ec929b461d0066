/*
 * Supplies smart data label definitions for bar plots drawn in radial or polygonal axis mode. A
 * shared default instance is exposed, and the constructor fixes its name, type and a priority of
 * 11. Callers look the plugin up through queryInterface by interface name, then call
 * _buildDataLabelDefinition. That method returns a definition only for bar cartesian plots in
 * those two axis modes whose option scope is "DataPoint", and null in every other case.
 */
using GrapeCity.DataVisualization.Options;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public class BelrovanRadialPlotSmartDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly BelrovanRadialPlotSmartDataLabelPlugin defaultPlugin = new BelrovanRadialPlotSmartDataLabelPlugin();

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

        public BelrovanRadialPlotSmartDataLabelPlugin()
        {
            this.PluginName = "BelrovanRadialPlotSmartDataLabel";
            this.PluginType = "DataLabelPlugin";
            this.priority = 11;
        }

        /// <summary>
        /// Returns this instance for the two interface names listed; any other name, including
        /// "IQueryInterface", yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IDataLabelDefinitionBuilder":
                    return this;
                default:
                    return null;
            }
        }

        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            AxisMode axisMode = plotDefinition._plotConfigOption.axisMode;
            // Only _BarCartesianPlotDefinition plots are handled; any other plot kind returns null
            // here.
            if (!(plotDefinition is _BarCartesianPlotDefinition))
                return null;
            switch (axisMode)
            {
                case AxisMode.Radial:
                case AxisMode.Polygonal:
                    IOption pluginArguments = pluginOption?.arguments;
                    IBelrovanRadialPlotSmartDataLabelOption smartOption;
                    // Arguments that already implement the typed option interface are used as they
                    // are. Otherwise the raw JSON is wrapped in _EChartsSmartDataLabelOption, with
                    // false as the second argument; that JSON is null when pluginOption or its
                    // arguments are missing.
                    if (pluginArguments is IBelrovanRadialPlotSmartDataLabelOption typedOption)
                    {
                        smartOption = typedOption;
                    }
                    else
                    {
                        JsonElement? variable = pluginArguments?.option();
                        smartOption = new _EChartsSmartDataLabelOption(variable, false);
                    }
                    // Any scope other than "DataPoint" falls through to the final null, as do all
                    // axis modes other than radial and polygonal.
                    if (smartOption.scope == "DataPoint")
                        return new _EChartsSmartDataLabelDefinition(plotDefinition as _BarCartesianPlotDefinition, smartOption);
                    break;
            }
            return null;
        }
    }
}
