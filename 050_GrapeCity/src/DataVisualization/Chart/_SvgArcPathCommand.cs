/*
 * Represents an immutable arc command given as radii, rotation, two integer flags and an end
 * point, with the radii and rotation stored by the shared base. clone copies all seven values, and
 * equalsWith compares them exactly.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _SvgArcPathCommand : _ArcPathCommand, ISvgArcPathCommand
	{
		private readonly int _largeArcFlag;
		private readonly int _sweepFlag;
		private readonly double _x;
		private readonly double _y;

		/// <summary>
		/// The end point arrives as ex and ey but is exposed as x and y. clone passes x and y back
		/// into these slots.
		/// </summary>
		public _SvgArcPathCommand(
			double rx,
			double ry,
			double rotation,
			int largeArcFlag,
			int sweepFlag,
			double ex,
			double ey
			) : base (rx,ry,rotation)
		{
			this._largeArcFlag = largeArcFlag;
			this._sweepFlag = sweepFlag;
			this._x = ex;
			this._y = ey;
		}

		public int largeArcFlag
		{
			get
			{
				return this._largeArcFlag;
			}
		}

		public int sweepFlag
		{
			get
			{
				return this._sweepFlag;
			}
		}

		public double x
		{
			get
			{
				return this._x;
			}
		}

		public double y
		{
			get
			{
				return this._y;
			}
		}

		public override IPathCommand clone()
		{
			return new _SvgArcPathCommand(
				this.rx,
				this.ry,
				this.rotation,
				this.largeArcFlag,
				this.sweepFlag,
				this.x,
				this.y
				);
		}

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
			// Any command that is not an SVG arc is unequal here, including a canvas arc with the
			// same radii.
			if (!(other is _SvgArcPathCommand))
			{
				return false;
			}

			return this.rx == (other as _SvgArcPathCommand).rx &&
					this.ry == (other as _SvgArcPathCommand).ry &&
					this.rotation == (other as _SvgArcPathCommand).rotation &&
					this.largeArcFlag == (other as _SvgArcPathCommand).largeArcFlag &&
					this.sweepFlag == (other as _SvgArcPathCommand).sweepFlag &&
					this.x == (other as _SvgArcPathCommand).x &&
					this.y == (other as _SvgArcPathCommand).y;
		}
	}
}
