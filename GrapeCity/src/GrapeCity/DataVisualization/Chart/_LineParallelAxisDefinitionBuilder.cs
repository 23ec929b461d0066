/*
 * A plugin that creates line parallel axis definitions. It identifies itself by the name
 * `"LineParallelAxis"` and the type `"Axis"`, with priority 1. `_buildAxisDefinition` first
 * requires a parallel plot definition. It then maps the plot's coordinate system type string to a
 * vertical or horizontal orientation. Any other plot or type string gives null.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 默认平行坐标轴的定义创建器
    /// </summary>
    public class _LineParallelAxisDefinitionBuilder : IAxisDefinitionBuilder, IPlugin
	{
        /// <summary>
        /// A shared instance; the constructor is public, so further instances can still be created.
        /// </summary>
        public static readonly _LineParallelAxisDefinitionBuilder _defaultBuilder = new _LineParallelAxisDefinitionBuilder();

		/// <summary>
		/// name property
		/// </summary>
		public string PluginName { get; private set; }
		/// <summary>
		/// type property
		/// </summary>
		public string PluginType { get; private set; }

        public _LineParallelAxisDefinitionBuilder()
        {
            PluginName = "LineParallelAxis";
            PluginType = "Axis";
            priority = 1;
        }

        /// <summary>
        /// 优先级
        /// </summary>
        public double priority { get; private set; }

        /// <summary>
        /// query plugin interface.for future use
        /// <param name="name">interface name</param>
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            // String `==` compares ordinally and is case-sensitive. Both supported names return
            // this object, and any other name, including a differently cased one, returns null.
            if (name == "IPlugin")
            {
                return this;
            }
            if (name == "IAxisDefinitionBuilder")
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// 构建轴定义
        /// </summary>
        /// <param name="coordinateSystemDefinition">坐标系定义</param>
        /// <param name="plotDefinition">绘图区定义</param>
        /// <param name="axisOption">轴配置项</param>
        public IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IAxisOption axisOption)
        {
            if (!(plotDefinition is IParallelPlotDefinition))
            {
                return null;
            }

            // The type string must match exactly. For example, `"verticalParallelXy"` matches
            // neither branch, and the method returns null.
            if (plotDefinition._getCoordinateSystemType() == "VerticalParallelXy")
            {
                // The orientation chosen here is later read by `_LineParallelAxisViewBuilder` to
                // decide which view class to create.
                return new _LineParallelAxisDefinition(coordinateSystemDefinition, axisOption, Orientation.Vertical, null);
            }

            if (plotDefinition._getCoordinateSystemType() == "HorizontalParallelXy")
            {
                return new _LineParallelAxisDefinition(coordinateSystemDefinition, axisOption, Orientation.Horizontal, null);
            }

            return null;
        }
    }

}
