/*
 * Holds four read-only snap tolerances, one per edge, in report units, within which a point snaps
 * to a snap line; the shared Default puts 0.05 on every edge.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	/// <summary>
	/// Defines distance in report unit to snap to SnapLine
	/// </summary>
	internal struct SnapDistance
	{
		/// <summary>
		/// Filled by the static constructor; default(SnapDistance) would have all four edges at
		/// zero instead.
		/// </summary>
		public static readonly SnapDistance Default;

		private const float DefaultSnapDistance = 0.05f;

		private readonly float _left;
		private readonly float _top;
		private readonly float _right;
		private readonly float _bottom;

		static SnapDistance()
		{
			Default = new SnapDistance(DefaultSnapDistance, DefaultSnapDistance, DefaultSnapDistance, DefaultSnapDistance);
		}

		internal SnapDistance(float left_, float top, float right, float bottom)
		{
			_left = left_;
			_top = top;
			_right = right;
			_bottom = bottom;
		}

		public float Left
		{
			get { return _left; }
		}

		public float Top
		{
			get { return _top; }
		}

		public float Right
		{
			get { return _right; }
		}

		public float Bottom
		{
			get { return _bottom; }
		}
	}
}
