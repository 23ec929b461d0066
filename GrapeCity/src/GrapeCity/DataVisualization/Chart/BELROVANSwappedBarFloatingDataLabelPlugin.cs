/*
 * Builds the floating data label definition for bar plots whose axes are swapped, and acts as a
 * plugin that answers two interface queries with itself. _buildDataLabelDefinition is a chain of
 * guards that returns null unless the text option's scope is "DataPoint", a plugin option is
 * given, the plot type is "Bar", axes are swapped and the axis mode is neither radial nor
 * polygonal. The plugin arguments are used as they are when they already have the typed option
 * interface. Otherwise they are read from their JSON into a new option, whose own scope must also
 * be "DataPoint".
 */
using System.Text.Json;

using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// BELROVANSwappedBarFloatingDataLabelPlugin类
    /// </summary>
    public class BELROVANSwappedBarFloatingDataLabelPlugin : IDataLabelDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// 默认插件
        /// </summary>
        public static readonly BELROVANSwappedBarFloatingDataLabelPlugin defaultPlugin = new BELROVANSwappedBarFloatingDataLabelPlugin();

        /// <summary>
        /// 创建一个GCESSwappedBarFloatingDataLabelPlugin对象
        /// </summary>
        public BELROVANSwappedBarFloatingDataLabelPlugin()
        {
            // Name, type and priority are set only here, since the setters are private, so the
            // shared defaultPlugin instance always reports these values.
            PluginName = "BELROVANSwappedBarFloatingLabels";
            PluginType = "DataLabelPlugin";
            priority = 10;
        }

        /// <summary>
        /// True for radial or polygonal axis modes, which makes _buildDataLabelDefinition return
        /// null for those plots.
        /// </summary>
        private bool _ShouldScalePlotToSwap(IPlotDefinition plotDefinition)
        {
            return plotDefinition._plotConfigOption.axisMode == AxisMode.Radial || plotDefinition._plotConfigOption.axisMode == AxisMode.Polygonal;
        }

        /// <summary>
        /// 生成数据标签定义
        /// </summary>
        /// <param name="plotDefinition"></param>
        /// <param name="option"></param>
        /// <param name="pluginOption"></param>
        /// <returns></returns>
        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            if (option.scope != "DataPoint")
                return null;
            if (pluginOption == null)
                return null;
            if (plotDefinition._getType() != "Bar")
                return null;
            if (!plotDefinition._plotConfigOption.swapAxes)
                return null;
            if (_ShouldScalePlotToSwap(plotDefinition)) return null;
            var args = pluginOption.arguments;
            IGCESSwappedBarFloatingDataLabelOption barFloatingLabelDefStyleConfigOption;
            if (args is IGCESSwappedBarFloatingDataLabelOption barFloatingLabelOption)
            {
                barFloatingLabelDefStyleConfigOption = barFloatingLabelOption;
            }
            else
            {
                // When the arguments are null, a null JSON element is passed, and the option is
                // built from that.
                JsonElement? v = args != null ? args.option() : null;
                barFloatingLabelDefStyleConfigOption =
                    new _BELROVANSwappedBarFloatingDataLabelOption(v, false);
            }
            // A second scope check, this time on the plugin's own arguments, which can differ from
            // the plot text option checked first.
            if (barFloatingLabelDefStyleConfigOption.scope != "DataPoint")
                return null;
            return new _BelrovanSwappedBarFloatingDataLabelDefinition(plotDefinition, barFloatingLabelDefStyleConfigOption);
        }

        /// <summary>
        /// 获取或设置插件的名称
        /// </summary>
        public string PluginName { get; private set; }

        /// <summary>
        /// 获取或设置插件的类型
        /// </summary>
        public string PluginType { get; private set; }

        /// <summary>
        /// 获取或设置插件的优先级
        /// </summary>
        public double priority { get; private set; }

        ///<summary>
        /// 获取查询接口
        ///</summary>
        ///<param name="name">接口名称</param>
        public IQueryInterface queryInterface(string name)
        {
            // Only the two interface names this class implements resolve to this instance. Any
            // other name, including null, gives null.
            switch (name)
            {
                case "IPlugin":
                case "IDataLabelDefinitionBuilder":
                    return this;
                default:
                    return null;
            }
        }
    }
}
