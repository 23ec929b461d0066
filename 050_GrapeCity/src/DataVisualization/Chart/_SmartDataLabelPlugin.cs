/*
 * Builds smart data label definitions for charts. The builder only acts on per-data-point labels
 * on radial or polygonal plots. A shared default instance identifies itself through fixed plugin
 * name, type and priority values. Callers reach its roles through queryInterface by interface
 * name.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SmartDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// INTERNAL

        public static readonly _SmartDataLabelPlugin _defaultPlugin = new _SmartDataLabelPlugin();

        /// INTERFACE: IPlugin

        public string name
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }
        private string _name;

        public string type
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
            }
        }
        private string _type;

        public double priority
        {
            get
            {
                return _priority;
            }
            private set
            {
                _priority = value;
            }
        }
        private double _priority;

        /// END OF INTERFACE: IPlugin

        public _SmartDataLabelPlugin()
        {
            // The setters are private, so these identifying values stay fixed after construction.
            this.name = "Default";
            this.type = "DataLabelPlugin";
            this.priority = 1;
        }

        private bool _arc(IPlotDefinition plotDefinition)
        {
            // Only Radial and Polygonal axis modes count as arc layouts; every other mode returns
            // false.
            return plotDefinition._plotConfigOption.axisMode == AxisMode.Radial || plotDefinition._plotConfigOption.axisMode == AxisMode.Polygonal;
        }

        /// INTERFACE: IDataLabelDefinitionBuilder

        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            // All three checks must pass, for example scope "DataPoint", a Radial axis and Smart
            // position. Any other combination falls through to null.
            if (option.scope == "DataPoint")
            {
                if (this._arc(plotDefinition))
                {
                    if (option.position == TextPosition.Smart) return new _SmartDataLabelDefinition(plotDefinition, option);
                }
            }

            return null;
        }

        /// END OF INTERFACE: IDataLabelDefinitionBuilder

        /// INTERFACE: IQueryInterface

        public IQueryInterface queryInterface(string name)
        {
            // Matching is exact and case-sensitive against the two interface names this class
            // implements.
            switch (name)
            {
                case "IPlugin":
                case "IDataLabelDefinitionBuilder":
                    return this;
                default:
                    return null;
            }
        }
        /// END OF INTERFACE: IQueryInterface
    }
}
