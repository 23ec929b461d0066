namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Presents the coordinates of a point with the M value.
	/// </summary>
	public sealed class ShapePointM : ShapePoint
	{
		/// <summary>
		/// The measure is stored separately from the coordinates, and it is only available on this
		/// subtype.
		/// </summary>
		private readonly double _m;

		/// <summary>
		/// Initializes a new instance of the <see cref="ShapePointM"/> class.
		/// </summary>
		/// <param name="x">The point x coordinate.</param>
		/// <param name="y">The point y coordinate.</param>
		/// <param name="m">The point measure.</param>
		public ShapePointM(double x, double y, double m)
			: base(x, y)
		{
			// The value is fixed at construction, and the class exposes no setter.
			this._m = m;
		}

		/// <summary>
		/// Gets the measure of the point.
		/// </summary>
		/// <value>
		/// The measure of the point.
		/// </value>
		public double M => _m;
	}
}
