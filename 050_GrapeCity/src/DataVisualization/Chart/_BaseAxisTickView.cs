/*
 * Represents one axis tick under its axis view: it stores the tick value and an optional rotated
 * line, and draws that line as a single segment when rendered.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _BaseAxisTickView : _BaseView<IAxisView>, IAxisTickView
	{
		private double _tickValue;
		private _RotatedLine _rotateLineValue;

		public _BaseAxisTickView(IAxisView axisView, double tick, _RotatedLine rotateLine) : base(axisView)
		{
			_tick = tick;
			_rotateLine = rotateLine;
		}

		public double _tick
		{
			get { return _tickValue; }
			private set { _tickValue = value; }
		}

		public _RotatedLine _rotateLine
		{
			get { return _rotateLineValue; }
			private set { _rotateLineValue = value; }
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			// A tick built without a line draws nothing.
			if (_rotateLine == null)
				return;
			render.drawLine(_rotateLine.startPoint.x, _rotateLine.startPoint.y, _rotateLine.endPoint.x,
				_rotateLine.endPoint.y, null, null);
		}
	}
}
