/*
 * Builds the view for a parallel axis definition. It works only when the coordinate system view is
 * a parallel one, and otherwise returns null. The view class comes solely from the definition's
 * `_orientation`: Vertical and Horizontal each get their own view, and any other value gets no
 * view.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 平行坐标轴的视图创建器
    /// </summary>
    public class _LineParallelAxisViewBuilder : IAxisViewBuilder
    {
        /// <summary>
        /// 根据坐标轴的定义创建视图
        /// </summary>
        /// <param name="coordinateSystemView">坐标系视图</param>
        /// <param name="axisDefinition">坐标轴定义</param>
        public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            if (!(coordinateSystemView is IParallelCoordinateSystemView))
            {
                return null;
            }
            // The type check above guarantees that this `as` cast yields a non-null value.
            var parallelCoordinateSystemView = coordinateSystemView as IParallelCoordinateSystemView;
            if (axisDefinition._orientation == Orientation.Vertical)
            {
                return new _VerticalLineParallelAxisView(parallelCoordinateSystemView, axisDefinition);
            }
            if (axisDefinition._orientation == Orientation.Horizontal)
            {
                return new _HorizontalLineParallelAxisView(parallelCoordinateSystemView, axisDefinition);
            }
            // Orientation values other than Vertical and Horizontal produce no view.
            return null;
        }

        /// <summary>
        /// 创建类型支持的查询
        /// </summary>
        /// <param name="name">接口名称</param>
        public IQueryInterface queryInterface(string name)
        {
            // Only `"IAxisViewBuilder"` is answered. Unlike the definition builder, this type
            // returns null for `"IPlugin"`.
            if (name == "IAxisViewBuilder")
            {
                return this;
            }

            return null;
        }
    }
}
