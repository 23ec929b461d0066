/*
 * Places a label's connector junction at the midpoint of the left edge of the label's box, then
 * maps that point through the given matrix.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BELROVANSwappedBarFloatingJunctionLayouter : IJunctionLayouter
	{
		private readonly _LabelShape _shape;

		public _BELROVANSwappedBarFloatingJunctionLayouter(IGCESSwappedBarFloatingDataLabelOption option, _LabelShape shape)
		{
			_shape = shape;
		}

		public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
		{
			IRectangle rectangle;

			rectangle = _shape._box();
			// For a box with left 10, top 20 and height 30, the point before transformation is
			// (10, 35).
			return _MatrixUtility._transformPoint(matrix, new Point(rectangle.left, rectangle.top + rectangle.height / 2.0), null);
		}
	}
}
