/*
 * Represents an immutable arc command described by a center, a start angle, a sweep angle and a
 * direction flag, on top of the shared radii and rotation. Copies are made through clone and
 * structural comparison through equalsWith, and both read every stored value.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _CanvasArcPathCommand : _ArcPathCommand, ICanvasArcPathCommand
	{
		private readonly double _x;
		private readonly double _y;
		private readonly double _startAngle;
		private readonly double _sweepAngle;
		private readonly int _counterclockwise;

		public _CanvasArcPathCommand(
			double rx,
			double ry,
			double rotation,
			double x,
			double y,
			double startAngle,
			double sweepAngle,
			int counterclockwise
			) : base (rx, ry, rotation)
		{
			this._x = x;
			this._y = y;
			this._startAngle = startAngle;
			this._sweepAngle = sweepAngle;
			this._counterclockwise = counterclockwise;
		}

		/// <summary>
		/// Exposes the x constructor argument. clone passes it back in the same position, so the
		/// center survives a copy.
		/// </summary>
		public double cx
		{
			get
			{
				return this._x;
			}
		}

		public double cy
		{
			get
			{
				return this._y;
			}
		}

		public double startAngle
		{
			get
			{
				return this._startAngle;
			}
		}

		public double sweepAngle
		{
			get
			{
				return this._sweepAngle;
			}
		}

		public int counterclockwise
		{
			get
			{
				return this._counterclockwise;
			}
		}

		public override IPathCommand clone()
		{
			return new _CanvasArcPathCommand(
				this.rx,
				this.ry,
				this.rotation,
				this.cx,
				this.cy,
				this.startAngle,
				this.sweepAngle,
				this.counterclockwise
				);
		}

		/// <summary>
		/// Returns true for the same reference and false for null or a non-canvas command.
		/// Otherwise it returns true only when all eight values match exactly. Subclasses of this
		/// type also pass the type check.
		/// </summary>
		public override bool equalsWith(IPathCommand other)
		{
			if (this == other)
			{
				return true;
			}
			if (other == null)
			{
				return false;
			}
			if (!(other is _CanvasArcPathCommand))
			{
				return false;
			}

			return this.rx == (other as _CanvasArcPathCommand).rx &&
					this.ry == (other as _CanvasArcPathCommand).ry &&
					this.cx == (other as _CanvasArcPathCommand).cx &&
					this.cy == (other as _CanvasArcPathCommand).cy &&
					this.startAngle == (other as _CanvasArcPathCommand).startAngle &&
					this.sweepAngle == (other as _CanvasArcPathCommand).sweepAngle &&
					this.rotation == (other as _CanvasArcPathCommand).rotation &&
					this.counterclockwise == (other as _CanvasArcPathCommand).counterclockwise;
		}
	}
}
