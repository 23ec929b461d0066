/*
 * Holds four float edge offsets, each zero by default, with no validation.
 */
namespace GrapeCity.ActiveReports.Chart.Axes
{
	/// <summary>
	/// Copied on assignment, so editing a copy leaves the original unchanged.
	/// </summary>
	internal struct Margins
	{
		public float Left
		{
			get => _left;
			set => _left = value;
		}

		public float Right
		{
			get => _right;
			set => _right = value;
		}

		public float Top
		{
			get => _top;
			set => _top = value;
		}

		public float Bottom
		{
			get => _bottom;
			set => _bottom = value;
		}

		private float _left;
		private float _right;
		private float _top;
		private float _bottom;
	}
}
