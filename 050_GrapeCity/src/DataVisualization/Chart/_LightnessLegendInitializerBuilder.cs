/*
 * Plugin that creates lightness legend initializers. The shared _defaultPlugin instance identifies
 * itself through fixed name, type and priority values. queryInterface answers with itself for the
 * plugin and initializer builder interfaces. _buildLegendInitializer returns an initializer only
 * when the legend is a lightness model over a numeric encoding, and null otherwise.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 明度图例初始化表达式构造器
    /// </summary>
    public class _LightnessLegendInitializerBuilder : ILegendInitializerBuilder
    {
        /// <summary>
        /// 默认插件
        /// </summary>
        public static readonly _LightnessLegendInitializerBuilder _defaultPlugin = new _LightnessLegendInitializerBuilder();

        /// <summary>
        /// 初始化LightnessLegendInitializerBuilder
        /// </summary>
        public _LightnessLegendInitializerBuilder()
        {
            name = "LightnessLegendInitializer";
            type = "LegendInitializerBuilder";
            priority = 0;
        }

        /// <summary>
        /// 构建明度图例初始化表达式。
        /// </summary>
        /// <param name="plotAreaView">绘图区。</param>
        /// <param name="legend">图例数据模型。</param>
        /// <returns>明度图例初始化表达式。</returns>
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            var definition = legend._getDefinition();
            // Both checks must hold, so a lightness model paired with any other definition type
            // gets null.
            if (legend is _LightnessLegendDataModel legendDataModel && definition is _NumbericLegendEncodingDefinition legendEncodingDefinition)
            {
                return new _LightnessLegendInitializer(plotAreaView, legendDataModel, legendEncodingDefinition);
            }
            return null;
        }


        /// <summary>
        /// 插件名称
        /// </summary>
        public string name { get; private set; }

        /// <summary>
        /// 插件类型
        /// </summary>
        public string type { get; private set; }

        /// <summary>
        /// 优先级
        /// </summary>
        public double priority { get; private set; }

        /// <summary>
        /// 获取插件接口，用于扩展。
        /// </summary>
        /// <param name="name">插件接口名称。</param>
        /// <returns>插件接口。</returns>
        public IQueryInterface queryInterface(string name)
        {
            // Any other interface name returns null.
            switch (name)
            {
                case "IPlugin":
                case "ILegendInitializerBuilder":
                    return this;
            }
            return null;
        }
    }
}
