/*
 * Immutable rectangle region tagged RectangleRegion, set once by left, top, width and height in
 * the constructor. Equality accepts only another IRectangleRegion and compares the four values
 * exactly.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _RectangleRegion : IRectangleRegion, IRegion, IEquatable<IRegion>
	{
		private readonly RegionType _type;
		private readonly double _left;
		private readonly double _top;
		private readonly double _width;
		private readonly double _height;

		/// <summary>
		/// Values are stored as given; nothing here checks for NaN or negative sizes, unlike the
		/// validating setters on Size.
		/// </summary>
		public _RectangleRegion(double left, double top, double width, double height)
		{
			this._type = RegionType.RectangleRegion;
			this._left = left;
			this._top = top;
			this._width = width;
			this._height = height;
		}

		public RegionType type
		{
			get
			{
				return this._type;
			}
		}

		public double left
		{
			get
			{
				return this._left;
			}
		}

		public double top
		{
			get
			{
				return this._top;
			}
		}

		public double width
		{
			get
			{
				return this._width;
			}
		}

		public double height
		{
			get
			{
				return this._height;
			}
		}

		public bool equalsWith(IRegion other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			if (!(other is IRectangleRegion)) return false;
			IRectangleRegion otherRectangle = other as IRectangleRegion;
			// Checks run in order and stop at the first mismatch: (0,0,10,5) against (0,0,5,10)
			// fails at width, while (0,0,10,5) against (0,0,10,5) passes all four.
			if (this.left != otherRectangle.left) return false;
			if (this.top != otherRectangle.top) return false;
			if (this.width != otherRectangle.width) return false;
			return this.height == otherRectangle.height;
		}
	}
}
