/*
 * Legend view builder plugin that creates a _LightnessLegendView only for lightness legend data
 * and returns null for any other legend. queryInterface returns this same instance for the builder
 * and plugin interface names, and defaultPlugin offers a shared instance.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 图例视图生成器（亮度图例）。
    /// </summary>
    public class LightnessLegendViewPlugin : ILegendViewBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// 默认的图例视图生成器。
        /// </summary>
        public static readonly LightnessLegendViewPlugin defaultPlugin = new LightnessLegendViewPlugin();

        /// <summary>
        /// 图例视图生成器（亮度图例）。
        /// </summary>
        public LightnessLegendViewPlugin()
        {
            this.PluginName = "LightnessLegendView";
            this.PluginType = "LegendViewBuilder";
            this.priority = 1;
        }

        /// <summary>
        /// 插件名称。
        /// </summary>
        public string PluginName { get; private set; }

        /// <summary>
        /// 插件类型。
        /// </summary>
        public string PluginType { get; private set; }

        /// <summary>
        /// 插件优先级。
        /// </summary>
        public double priority { get; private set; }

        /// <summary>
        /// 根据图例数据模型，生成新的图例空间。
        /// </summary>
        /// <param  name="plotAreaView">图表空间视图</param>
        /// <param  name="legend">图例数据模型</param>
        /// <returns>图例空间。</returns>
        public ILegendView _buildLegendView(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            // All four checks must pass: the legend is available, is of the lightness legend type,
            // reports the visual type "Lightness", and is the concrete _LightnessLegendDataModel
            // that the view constructor requires.
            if (legend._getAvailable()
                && _LegendUtility._isType(legend, LegendType.Lightness)
                && legend._visualType() == "Lightness"
                && legend is _LightnessLegendDataModel)
            {
                return new _LightnessLegendView(plotAreaView, legend as _LightnessLegendDataModel);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 按接口名称查询接口。
        /// </summary>
        /// <param name="name">接口名称。</param>
        /// <returns>支持该接口时返回自身，否则返回 null。</returns>
        public IQueryInterface queryInterface(string name)
        {
            // Names are compared exactly and case-sensitively. Any other name, including null,
            // yields null.
            if (name == "ILegendViewBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
