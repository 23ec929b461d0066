/*
 * Gives the anchor point where a floating label attaches to one cartesian bar point. _filter
 * accepts only when the point's plot view has swapped axes. pointAttachmentInfo then anchors at
 * the bar's vertical center and at one horizontal edge. It returns that point with horizontal and
 * vertical direction vectors and the group's x and y directions.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _BELROVANSwappedBarFloatingPointAttachmentAgent类
    /// </summary>
    public class _BELROVANSwappedBarFloatingPointAttachmentAgent : _PointAttachmentAgent
    {
        private readonly ICartesianPointView _cartesianPointView;

        /// <summary>
        /// 获取类型为ICartesianPointView的_pointView
        /// </summary>
        protected ICartesianPointView _pointView()
        {
            return _cartesianPointView;
        }

        /// <summary>
        /// 过滤函数
        /// </summary>
        /// <param name="obj">obj参数</param>
        public override bool _filter(IQueryInterface obj)
        {
            // The obj argument is not used, so the result depends only on the stored point view's
            // plot.
            return _pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes();
        }

        /// <summary>
        /// 点附加信息
        /// </summary>
        /// <param name="obj">obj参数</param>
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            return _getPointInfo(_pointView());
        }

        /// <summary>
        /// 创建一个_BELROVANSwappedBarFloatingPointAttachmentAgent对象
        /// </summary>
        /// <param name="pointView">pointView参数</param>
        public _BELROVANSwappedBarFloatingPointAttachmentAgent(ICartesianPointView pointView)
        {
            _cartesianPointView = pointView;
        }

        /// <summary>
        /// _getPointInfo函数
        /// </summary>
        /// <param name="pointView">pointView参数</param>
        protected PointAttachInfo _getPointInfo(ICartesianPointView pointView)
        {
            IPoint point = new Point(0, 0);
            point.y = pointView._rectangle().center.y;
            // The y axis view's reversal picks the edge. Example: a rectangle with left 50, right
            // 200 and center y 30 gives (200, 30) normally and (50, 30) when reversed.
            if (pointView._getCartesianSeriesView()._getCartesianGroupView()._yAxisView()._scaleModel._getReversed())
            {
                point.x = pointView._rectangle().left;
            }
            else
            {
                point.x = pointView._rectangle().right;
            }
            // The x and y directions come from the point's group view and are passed through into
            // the attach info.
            var xyDirection = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView());
            return new PointAttachInfo(point, Vector.horizon(), Vector.vertical(), xyDirection.xDir, xyDirection.yDir);
        }
    }
}
