/*
 * Immutable per-side snap tolerance. Default is built once in the static constructor with 0.05 on
 * every side, and SnapPoint.SnapDistance returns it for every point.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	internal struct SnapDistance
	{
		private const float DefaultSnapDistance = 0.05f;

		public static readonly SnapDistance Default;
		private readonly float _left;
		private readonly float _top;
		private readonly float _right;
		private readonly float _bottom;

		static SnapDistance()
		{
			Default = new SnapDistance(DefaultSnapDistance, DefaultSnapDistance, DefaultSnapDistance, DefaultSnapDistance);
		}

		/// <summary>
		/// Values are stored exactly as given, with no range check, so zero or negative tolerances
		/// pass through unchanged.
		/// </summary>
		internal SnapDistance(float left, float top, float right, float bottom)
		{
			_left = left;
			_top = top;
			_right = right;
			_bottom = bottom;
		}

		public float Left
		{
			get
			{
				return _left;
			}
		}

		public float Top
		{
			get
			{
				return _top;
			}
		}

		public float Right
		{
			get
			{
				return _right;
			}
		}

		public float Bottom
		{
			get
			{
				return _bottom;
			}
		}

	}
}
