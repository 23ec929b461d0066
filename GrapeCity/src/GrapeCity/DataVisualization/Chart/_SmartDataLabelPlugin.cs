/*
 * Builds smart data label definitions for polar plots. A definition is created only when three
 * checks pass: the label option's scope is "DataPoint", the plot's axis mode is Radial or
 * Polygonal, and the label position is Smart. In every other case the builder returns null. A
 * shared default instance is exposed. The constructor fixes the plugin's name, type and priority.
 * queryInterface hands back this same object for the builder and plugin interface names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// builds a smart data label for polar plot.
    /// </summary>
    public class _SmartDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// default plugin
        /// </summary>
        public static readonly _SmartDataLabelPlugin _defaultPlugin = new _SmartDataLabelPlugin();


        /// <summary>
        /// ctor.
        /// </summary>
        public _SmartDataLabelPlugin()
        {
            // These three values are set only here, and their private setters keep them fixed
            // after construction.
            PluginName = "Default";
            PluginType = "DataLabelPlugin";
            priority = 1;
        }

        private bool _isPolarPlot(IPlotDefinition plotDefinition)
        {
            // Only the Radial and Polygonal axis modes count as polar; any other axis mode returns
            // false.
            return plotDefinition._plotConfigOption.axisMode == AxisMode.Radial || plotDefinition._plotConfigOption.axisMode == AxisMode.Polygonal;
        }

        /// <summary>
        /// builds a data label
        /// </summary>
        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            // The scope check is an exact, case-sensitive string comparison, so "datapoint" would
            // fail it. If any of the checks fails, control reaches the null return.
            if (option.scope == "DataPoint" && _isPolarPlot(plotDefinition))
            {
                var position = option.position;
                if (position == TextPosition.Smart)
                    return new _SmartDataLabelDefinition(plotDefinition, option);
            }
            return null;
        }

        private string _name;

        /// <summary>
        /// gets name of the plugin
        /// </summary>
        public string PluginName
        {
            get { return _name; }
            private set { _name = value; }
        }

        private string _type;

        /// <summary>
        /// gets type
        /// </summary>
        public string PluginType
        {
            get { return _type; }
            private set { _type = value; }
        }

        private double _priority;

        /// <summary>
        /// gets priority
        /// </summary>
        public double priority
        {
            get { return _priority; }
            private set { _priority = value; }
        }

        /// <summary>
        /// query the interface of object.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            // Names are matched exactly. Both supported names return the same instance. Any other
            // name gives null, and that includes "IQueryInterface" itself.
            switch (name)
            {
                case "IDataLabelDefinitionBuilder":
                    return this;
                case "IPlugin":
                    return this;
                default:
                    return null;
            }
        }

    }
}
