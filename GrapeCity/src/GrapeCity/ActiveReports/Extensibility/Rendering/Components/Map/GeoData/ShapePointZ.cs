namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Presents the coordinates of a point with the Z value.
	/// </summary>
	public sealed class ShapePointZ : ShapePoint
	{
		/// <summary>
		/// The height is fixed at construction, and only this subtype carries Z.
		/// </summary>
		private readonly double _z;

		/// <summary>
		/// Initializes a new instance of the <see cref="ShapePointZ"/> class.
		/// </summary>
		/// <param name="x">The point x coordinate.</param>
		/// <param name="y">The point y coordinate.</param>
		/// <param name="z">The point height.</param>
		public ShapePointZ(double x, double y, double z)
			: base(x, y)
		{
			this._z = z;
		}

		/// <summary>
		/// Gets the height value of the point.
		/// </summary>
		/// <value>
		/// The height of the point.
		/// </value>
		public double Z => _z;
	}
}
