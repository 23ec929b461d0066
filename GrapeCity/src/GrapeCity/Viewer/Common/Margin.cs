namespace GrapeCity.Viewer.Common
{
	/// <summary>
	///     Margin inside of page.
	/// </summary>
    public struct Margin
	{
        /// <summary>
        ///     Empty margin. (Margin with zero-valued fields)
        /// </summary>
        public static Margin Empty = new Margin(0, 0, 0, 0);

	    /// <summary>
		///     Create margin data with fixed values.
		/// </summary>
		/// <param name="left">Left distance of content from page left border.</param>
		/// <param name="right">Right distance of content from page right border.</param>
		/// <param name="top">Top distance of content from page top border.</param>
		/// <param name="bottom">Bottom distance of content from page bottom border.</param>
		public Margin(float left, float right, float top, float bottom)
		{
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
		}

		#region Properties

		/// <summary>
		///     Left distance of content from page left border.
		/// </summary>
		public readonly float Left;

		/// <summary>
		///     Right distance of content from page right border.
		/// </summary>
		public readonly float Right;

		/// <summary>
		///     Top distance of content from page top border.
		/// </summary>
		public readonly float Top;

		/// <summary>
		///     Bottom distance of content from page bottom border.
		/// </summary>
		public readonly float Bottom;

		/// <summary>
		///     Horizontal distances of content from page left and right borders.
		/// </summary>
		/// <value>Left + Right</value>
		public float Horizontal
		{
			get { return Left + Right; }
		}

		/// <summary>
		///     Vertical distances of content from page top and bottom borders.
		/// </summary>
		/// <value>Top + Bottom</value>
		public float Vertical
		{
			get { return Top + Bottom; }
		}

		#endregion

		#region Equality

		/// <summary>
		///     Comparing margin to another object
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is Margin))
				return false;

			var m = (Margin) obj;
			return FloatEquals(m.Left, Left) &&
				   FloatEquals(m.Right, Right) &&
				   FloatEquals(m.Top, Top) &&
				   FloatEquals(m.Bottom, Bottom);
		}

        private static bool FloatEquals(float x, float y)
	    {
	        // The tolerance is float.Epsilon, the smallest positive float, so this is close to
	        // exact equality; 0.1 and 0.1000001 differ.
	        return System.Math.Abs(x - y) <= float.Epsilon;
	    }

	    /// <summary>
		///     Calculating hash code as xor(left, right, top, bottom)
		/// </summary>
		/// <returns>Hash code for margin</returns>
		public override int GetHashCode()
		{
			// Truncation to int makes fractional parts ignored, e.g. Left 1.2 and 1.9 both give 1;
			// equal margins still hash alike.
			return (int) Left ^
				   (int) Right ^
				   (int) Top ^
				   (int) Bottom;
		}
		#endregion
	}
}
