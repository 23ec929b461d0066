/*
 * Immutable four-sided padding whose full constructor takes top, right, bottom, left. Width and
 * Height give the total horizontal and vertical inset, for example padding 3 gives Width 6 and
 * Height 6.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Structure that presents map padding.
	/// </summary>
	internal struct MapPadding
	{
		private readonly float _left;
		private readonly float _top;
		private readonly float _right;
		private readonly float _bottom;
		public MapPadding(float padding) : this(padding, padding, padding, padding)
		{
		}

		/// <summary>
		/// The first argument fills top and bottom, the second right and left. For example (2, 5)
		/// gives Top 2, Right 5, Bottom 2, Left 5, Width 10 and Height 4.
		/// </summary>
		public MapPadding(float topBottom, float leftRight) : this(topBottom, leftRight, topBottom, leftRight)
		{
		}

		public MapPadding(float top, float right, float bottom, float left)
		{
			_top = top;
			_right = right;
			_bottom = bottom;
			_left = left;
		}

		public float Left => _left;
		public float Top => _top;
		public float Right => _right;
		public float Bottom => _bottom;
		public float Width => _left + _right;
		public float Height => _top + _bottom;
	}
}
