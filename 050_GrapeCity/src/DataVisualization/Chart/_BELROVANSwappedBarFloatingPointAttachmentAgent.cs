/*
 * Supplies the anchor point where a floating label attaches to a bar drawn with swapped axes.
 * _filter accepts an object only when the plot view reached from the stored point view has swapped
 * axes. pointAttachmentInfo ignores its argument and always describes the stored point view.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BELROVANSwappedBarFloatingPointAttachmentAgent : _PointAttachmentAgent
	{
		private readonly ICartesianPointView _cartesianPointView;

		protected ICartesianPointView _pointView()
		{
			return _cartesianPointView;
		}

		public override bool _filter(IQueryInterface obj)
		{
			return _pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes();
		}

		public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
		{
			return _getPointInfo(_pointView());
		}

		public _BELROVANSwappedBarFloatingPointAttachmentAgent(ICartesianPointView pointView)
		{
			_cartesianPointView = pointView;
		}

		protected PointAttachInfo _getPointInfo(ICartesianPointView pointView)
		{
			IPoint point;
			_XYDirection xYDirection;

			point = new Point(0.0, 0.0);
			point.y = pointView._rectangle().center.y;
			// The anchor sits at the bar's vertical center on its value end: the right edge
			// normally, and the left edge when the y-axis scale is reversed.
			if (!pointView._getCartesianSeriesView()._getCartesianGroupView()._yAxisView()._scaleModel._getReversed())
			{
				point.x = pointView._rectangle().right;
			}
			else
			{
				point.x = pointView._rectangle().left;
			}
			xYDirection = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), null);
			// The anchor is paired with horizontal and vertical vectors and with the x and y
			// directions taken from the group view.
			return new PointAttachInfo(point, Vector.horizon(), Vector.vertical(), xYDirection.xDir, xYDirection.yDir);
		}
	}
}
