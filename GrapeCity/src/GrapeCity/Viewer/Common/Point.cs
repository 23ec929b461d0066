using System.Diagnostics;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	///     Represents a point in 2D space
	/// </summary>
	[DebuggerDisplay("X = {_x}, Y = {_y}")]
	public struct Point
	{
		private readonly double _x;
		private readonly double _y;

		/// <summary>
		///     Point with zero coordinates.
		/// </summary>
		public static readonly Point Empty = new Point();

		/// <summary>
		///     Create <see cref="Point" /> instance with given values.
		/// </summary>
		/// <param name="x">X coordinate.</param>
		/// <param name="y">Y coordinate.</param>
		public Point(double x, double y)
		{
			_x = x;
			_y = y;
		}

		public double Y
		{
			get { return _y; }
		}

		public double X
		{
			get { return _x; }
		}

		/// <summary>
		///     Translate the point by specified horizontal and vertical distances.
		/// </summary>
		/// <param name="x">Horizontal distance to translate.</param>
		/// <param name="y">Vertical distance to translate.</param>
		/// <returns>Translated point.</returns>
		public Point Offset(double x, double y)
		{
			return new Point(_x + x, _y + y);
		}

		/// <summary>
		///     Translate the point by specified size.
		/// </summary>
		/// <param name="offset">size to translate the point.</param>
		/// <returns>Translated point.</returns>
		public Point Offset(Size offset)
		{
			return new Point(_x + offset.Width, _y + offset.Height);
		}

		/// <summary>
		///     Indicates whether the current point is equal to another.
		/// </summary>
		/// <returns>Whether the points are equal.</returns>
		/// <param name="obj">Another <see cref="Point" />.</param>
		public override bool Equals(object obj)
		{
			if (!(obj is Point))
				return false;

			var point = (Point) obj;

			// Exact double comparison; NaN coordinates never equal, even against themselves.
			return point.X == X && point.Y == Y;
		}

		/// <summary>
		///     Calculates hash values of the point.
		/// </summary>
		/// <returns>Value of hash code for the point.</returns>
		public override int GetHashCode()
		{
			// Shifting Y's hash apart keeps (a, b) and (b, a) from always colliding, as they would
			// with a plain xor.
			return X.GetHashCode() ^ (Y.GetHashCode()<<13);
		}

		public static Point operator +(Point p1, Size sz)
		{
			return p1.Offset(sz);
		}

		/// <summary>
		///     Negation of a point, as a Point with negative values
		/// </summary>
		/// <param name="pt">Point to negate</param>
		/// <returns>Negated point</returns>
		public static Point operator -(Point pt)
		{
			return new Point(-pt.X, -pt.Y);
		}
		/// <summary>
		///     Equality
		/// </summary>
		/// <returns>Whether the points are equal</returns>
		/// <param name="p1">First point</param>
		/// <param name="p2">Second point</param>
		public static bool operator ==(Point p1, Point p2)
		{
			return p1.Equals(p2);
		}

		public static bool operator !=(Point p1, Point p2)
		{
			return !p1.Equals(p2);
		}


		/// <summary>
		///     Converts the point to string.
		/// </summary>
		/// <returns>String generated from the point.</returns>
		public override string ToString()
		{
			return string.Format("X = {0}, Y = {1}", X, Y);
		}
	}
}
