/*
 * Represents a path-closing command that carries no data beyond its Close type.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _ClosePathCommand : IClosePathCommand
	{
		private readonly PathCommandType _type;

		public _ClosePathCommand()
		{
			this._type = PathCommandType.Close;
		}

		public PathCommandType type
		{
			get
			{
				return this._type;
			}
		}

		public IPathCommand clone()
		{
			return new _ClosePathCommand();
		}

		/// <summary>
		/// Any two _ClosePathCommand instances compare equal, since there are no values to differ.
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
			if (!(other is _ClosePathCommand))
			{
				return false;
			}

			return true;
		}
	}
}
