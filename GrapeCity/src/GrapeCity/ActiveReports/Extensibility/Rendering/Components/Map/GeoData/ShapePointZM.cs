namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Presents the coordinates of a point with the Z and M values.
	/// </summary>
	public sealed class ShapePointZM : ShapePoint
	{
		/// <summary>
		/// Both Z and M are fixed at construction. This type is not derived from ShapePointZ or
		/// ShapePointM, so a type check for either one does not match it.
		/// </summary>
		private readonly double _z;
		private readonly double _m;

		/// <summary>
		/// Initializes a new instance of the <see cref="ShapePointZM"/> class.
		/// </summary>
		/// <param name="x">The point x coordinate.</param>
		/// <param name="y">The point y coordinate.</param>
		/// <param name="z">The point height.</param>
		/// <param name="m">The point measure.</param>
		public ShapePointZM(double x, double y, double z, double m)
			: base(x, y)
		{
			this._z = z;
			this._m = m;
		}

		/// <summary>
		/// Gets the height of the point.
		/// </summary>
		/// <value>
		/// The height of the point.
		/// </value>
		public double Z => _z;

		/// <summary>
		/// Gets the measure of the point.
		/// </summary>
		/// <value>
		/// The measure of the point.
		/// </value>
		public double M => _m;
	}
}
