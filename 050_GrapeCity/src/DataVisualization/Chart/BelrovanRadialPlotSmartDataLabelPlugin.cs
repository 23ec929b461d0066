/*
 * Builds the data-label definition for bar plots drawn with a radial or polygonal axis, as a
 * plugin registered under fixed name, type and priority values. The builder returns null when the
 * plot is not a `_BarCartesianPlotDefinition`, when the axis mode is neither radial nor polygonal,
 * or when the label option's scope is not "DataPoint". Options are used as given when the plugin
 * arguments already implement the option interface, and are otherwise built from the arguments'
 * JSON. `queryInterface` hands out this same instance under two interface names.
 */
using GrapeCity.Enterprise.Data.Expression.Extensions.PlugIns;
using GrapeCity.DataVisualization.Charting;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Common;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public class BelrovanRadialPlotSmartDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; its name, type and priority never change after construction because the
        /// setters are private.
        /// </summary>
        public static readonly BelrovanRadialPlotSmartDataLabelPlugin defaultPlugin = new BelrovanRadialPlotSmartDataLabelPlugin();
        public BelrovanRadialPlotSmartDataLabelPlugin()
        {
            name = "BelrovanRadialPlotSmartDataLabel";
            type = "DataLabelPlugin";
            priority = 11;
        }

        /// <summary>
        /// The plot type and axis checks run before any option is read, so unsupported plots return
        /// null without touching the plugin arguments.
        /// </summary>
        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            var plotDefinintionTemp = plotDefinition;
            AxisMode axisMode = plotDefinition._plotConfigOption.axisMode;
            if (!(plotDefinintionTemp is _BarCartesianPlotDefinition))
                return null;
            if (axisMode != AxisMode.Radial && axisMode != AxisMode.Polygonal)
                return null;

            // With no plugin option, args is null and a null JsonElement is passed on to build the
            // default option.
            IOption args = pluginOption != null ? pluginOption.arguments : null;
            IBelrovanRadialPlotSmartDataLabelOption pluginDataLabelOption;
            if (args is IBelrovanRadialPlotSmartDataLabelOption)
            {
                pluginDataLabelOption = (IBelrovanRadialPlotSmartDataLabelOption)args;
            }
            else
            {
                JsonElement? jsonTemporary = null;
                if (args != null)
                    jsonTemporary = args.option();
                pluginDataLabelOption = new _EChartsSmartDataLabelOption(jsonTemporary, false);
            }

            // The match is exact and case-sensitive, so a scope such as "dataPoint" or "Series"
            // also returns null.
            if (pluginDataLabelOption.scope != "DataPoint")
                return null;

            return new _EChartsSmartDataLabelDefinition(plotDefinintionTemp as _BarCartesianPlotDefinition, pluginDataLabelOption);
        }
        public string name
        {
            get;
            private set;
        }
        public string type
        {
            get;
            private set;
        }
        public double priority
        {
            get;
            private set;
        }

        /// <summary>
        /// Only the two listed names return this instance; any other name, including
        /// "IQueryInterface", returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IDataLabelDefinitionBuilder") return this;
            if (name == "IPlugin") return this;
            return null;
        }
    }
}
