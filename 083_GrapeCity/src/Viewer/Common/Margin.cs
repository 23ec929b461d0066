using System;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// Represents document margins.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct Margin {
		/// <summary>
		/// No margins.
		/// </summary>
		public static Margin Empty = new Margin(0, 0, 0, 0);

		/// <summary>
		/// The left margin.
		/// </summary>
		public readonly float Left;
		/// <summary>
		/// The right margin.
		/// </summary>
		public readonly float Right;
		/// <summary>
		/// The top margin.
		/// </summary>
		public readonly float Top;
		/// <summary>
		/// The bottom margin.
		/// </summary>
		public readonly float Bottom;

		/// <summary>
		/// Initializes a new instance of the <see cref="Margin"/> struct.
		/// </summary>
		/// <param name="left">Left margin.</param>
		/// <param name="right">Right margin.</param>
		/// <param name="top">Top margin.</param>
		/// <param name="bottom">Bottom margin.</param>
		public Margin(float left, float right, float top, float bottom) {
			// Values are stored unchecked. Negative or NaN margins are kept as given.
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
		}

		/// <summary>
		/// Horisontal margin.
		/// </summary>
		/// <value>The horisontal.</value>
		public float Horizontal => Left + Right;
		/// <summary>
		/// Vertical margin.
		/// </summary>
		/// <value>The vertical.</value>
		public float Vertical => Top + Bottom;

		/// <summary>
		/// Compares with another margin.
		/// </summary>
		/// <returns><c>True</c> if margins are equal.</returns>
		/// <param name="obj">Another margin.</param>
		public override bool Equals(object obj)
		{
			// A boxed non-Margin or null returns false before the unboxing cast.
			if (!(obj is Margin))
				return false;
			var margin = (Margin)obj;

			return FloatEquals(margin.Left, Left) && FloatEquals(margin.Right, Right) && FloatEquals(margin.Top, Top) &&
			       FloatEquals(margin.Bottom, Bottom);
		}

		/// <summary>
		/// For consistency, hash value is margins xored.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// Each side is truncated to int before the XOR. For example, margins 10.7, 3.2, 0, 0
			// give 10 ^ 3 = 9.
			return (int) Left ^ (int) Right ^ (int) Top ^ (int) Bottom;
		}

		private static bool FloatEquals(float x, float y)
		{
			// float.Epsilon is the smallest positive float, so this accepts only differences of 0
			// or one denormal step.
			return Math.Abs(x - y) <= float.Epsilon;
		}
	}
}
