/*
 * Represents an immutable curve command with two control points (cpx1, cpy1 and cpx2, cpy2) and an
 * end point (x, y). clone rebuilds it from its getters, and equalsWith compares all six
 * coordinates exactly.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _CurveToPathCommand : ICurveToPathCommand
	{
		private readonly PathCommandType _type;
		private readonly double _cpx1;
		private readonly double _cpy1;
		private readonly double _cpx2;
		private readonly double _cpy2;
		private readonly double _x;
		private readonly double _y;

		/// <summary>
		/// Arguments arrive with the control points first. clone passes them back in this same
		/// order, so any reordering of parameters must be mirrored there.
		/// </summary>
		public _CurveToPathCommand(
			double cpx1,
			double cpy1,
			double cpx2,
			double cpy2,
			double x,
			double y
			)
		{
			this._type = PathCommandType.CurveTo;
			this._cpx1 = cpx1;
			this._cpy1 = cpy1;
			this._cpx2 = cpx2;
			this._cpy2 = cpy2;
			this._x = x;
			this._y = y;
		}

		public PathCommandType type
		{
			get
			{
				return this._type;
			}
		}

		public double cpx1
		{
			get
			{
				return this._cpx1;
			}
		}

		public double cpy1
		{
			get
			{
				return this._cpy1;
			}
		}

		public double cpx2
		{
			get
			 {
				return this._cpx2;
			}
		}

		public double cpy2
		{
			get
			{
				return this._cpy2;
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

		public IPathCommand clone()
		{
			return new _CurveToPathCommand(
				this.cpx1,
				this.cpy1,
				this.cpx2,
				this.cpy2,
				this.x,
				this.y
				);
		}

		/// <summary>
		/// Reference identity returns true at once, while null or any command that is not a
		/// _CurveToPathCommand returns false. Otherwise every coordinate must match exactly, so a
		/// curve ending at (10, 5) differs from one ending at (10, 5.0001).
		/// </summary>
		public bool equalsWith(IPathCommand other)
		{
			if (this == other)
			{
				return true;
			}
			if (other == null)
			{
				return false;
			}
			if (!(other is _CurveToPathCommand))
			{
				return false;
			}

			return this.cpx1 == (other as _CurveToPathCommand).cpx1 &&
					this.cpy1 == (other as _CurveToPathCommand).cpy1 &&
					this.cpx2 == (other as _CurveToPathCommand).cpx2 &&
					this.cpy2 == (other as _CurveToPathCommand).cpy2 &&
					this.x == (other as _CurveToPathCommand).x &&
					this.y == (other as _CurveToPathCommand).y;
		}
	}
}
