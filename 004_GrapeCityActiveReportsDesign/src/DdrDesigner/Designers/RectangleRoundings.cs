/*
 * Keeps a separate rounding radius for each of a rectangle's four corners, and reads or writes one
 * radius at a time by CornerType. SetRounding also accepts CornerType.All to give every corner the
 * same radius in one call.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal struct RectangleRoundings
	{
		#region Fields

		private int _topLeft;
		private int _topRight;
		private int _bottomLeft;
		private int _bottomRight;

		#endregion

		#region Constructors and Destructors

		public RectangleRoundings(int topLeft, int topRight, int bottomLeft, int bottomRight)
		{
			_topLeft = topLeft;
			_topRight = topRight;
			_bottomLeft = bottomLeft;
			_bottomRight = bottomRight;
		}
		#endregion

		/// <summary>
		/// Any value other than the four single corners, CornerType.All included, gives 0. So a
		/// uniform radius set through All cannot be read back as All, only corner by corner.
		/// </summary>
		public int GetRounding(CornerType cornerType)
		{
			if (cornerType == CornerType.TopLeft)
				return _topLeft;
			if (cornerType == CornerType.TopRight)
				return _topRight;
			if (cornerType == CornerType.BottomLeft)
				return _bottomLeft;
			if (cornerType == CornerType.BottomRight)
				return _bottomRight;
			return 0;
		}

		#region Methods

		/// <summary>
		/// The checks do not depend on each other, so at most one branch matches. An unrecognised
		/// corner leaves every field unchanged, and the radius is stored without a range check.
		/// </summary>
		public void SetRounding(int radius, CornerType cornerType)
		{
			if (cornerType == CornerType.TopLeft)
				_topLeft = radius;
			if (cornerType == CornerType.TopRight)
				_topRight = radius;
			if (cornerType == CornerType.BottomLeft)
				_bottomLeft = radius;
			if (cornerType == CornerType.BottomRight)
				_bottomRight = radius;
			if (cornerType == CornerType.All)
				_topLeft = _topRight = _bottomLeft = _bottomRight = radius;
		}

		#endregion
	}
}
