/*
 * Places a floating label's connector junction at the middle of the label shape's left edge,
 * mapped through the given transform matrix.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _BELROVANSwappedBarFloatingJunctionLayouter类
    /// </summary>
    public class _BELROVANSwappedBarFloatingJunctionLayouter : IJunctionLayouter
    {
        /// <summary>
        /// The shape's box is read on each call, so the junction tracks wherever the shape
        /// currently sits.
        /// </summary>
        private readonly _LabelShape _shape;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="option">option参数</param>
        /// <param name="shape">shape参数</param>
        public _BELROVANSwappedBarFloatingJunctionLayouter(IGCESSwappedBarFloatingDataLabelOption option, _LabelShape shape)
        {
            _shape = shape;
        }

        /// <summary>
        /// _getJunction
        /// </summary>
        /// <param name="matrix">matrix参数</param>
        /// <param name="info">info参数</param>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            // Example: a box with left 40, top 10 and height 20 gives the local point (40, 20)
            // before the transform.
            var box = _shape.Box();

            return _MatrixUtility.
                _transformPoint(matrix, new Point(box.left,
                    box.top + box.height / 2), null);
        }
    }
}
