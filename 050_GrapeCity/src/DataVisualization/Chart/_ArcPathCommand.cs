/*
 * Holds the radii and rotation shared by both arc command kinds and fixes their type to Arc. Each
 * subclass must supply its own cloning and comparison, and must include these base values in both.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _ArcPathCommand : IArcPathCommand
	{
		private readonly PathCommandType _type;
		private readonly double _rx;
		private readonly double _ry;
		private readonly double _rotation;

		public _ArcPathCommand(
			double rx,
			double ry,
			double rotation
			)
		{
			// Every subclass reports Arc, so type alone cannot tell a canvas arc from an SVG arc.
			this._type = PathCommandType.Arc;
			this._rx = rx;
			this._ry = ry;
			this._rotation = rotation;
		}

		public PathCommandType type
		{
			get
			{
				return this._type;
			}
		}

		public double rx
		{
			get
			{
				return this._rx;
			}
		}

		public double ry
		{
			get
			{
				return this._ry;
			}
		}

		public double rotation
		{
			get
			{
				return this._rotation;
			}
		}

		public abstract IPathCommand clone();

		public abstract bool equalsWith(IPathCommand other);
	}
}
