/*
 * Immutable inset amounts for the four sides of a rectangle. Width and Height sum opposite sides,
 * so EdgeInsets(2, 3) sets top and bottom to 2 and left and right to 3, giving Width 6 and Height
 * 4.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Represents padding (margin) data for rendering rectangle. Used internally for rectangle layouting.
	/// </summary>
	internal struct EdgeInsets
	{
		private readonly float left;
		private readonly float top;
		private readonly float right;
		private readonly float bottom;

		public EdgeInsets(float uniform)
			: this(uniform, uniform, uniform, uniform)
		{
		}

		public EdgeInsets(float vertical, float horizontal)
			: this(vertical, horizontal, vertical, horizontal)
		{
		}

		/// <summary>
		/// The arguments run clockwise from the top: top, right, bottom, left.
		/// </summary>
		public EdgeInsets(float topOffset, float rightOffset, float bottomOffset, float leftOffset)
		{
			this.top = topOffset;
			this.right = rightOffset;
			this.bottom = bottomOffset;
			this.left = leftOffset;
		}

		public float Left => left;

		public float Top => top;

		public float Right => right;

		public float Bottom => bottom;

		public float Width => left + right;

		public float Height => top + bottom;
	}
}
