namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Presents the coordinates of a point.
	/// </summary>
	public class ShapePoint
	{
		/// <summary>
		/// The coordinates are readonly, so a ShapePoint never changes after construction.
		/// </summary>
		private readonly double _x;
		private readonly double _y;

		/// <summary>
		/// Initializes a new instance of the <see cref="ShapePoint"/> class.
		/// </summary>
		/// <param name="x">The point x coordinate.</param>
		/// <param name="y">The point y coordinate.</param>
		public ShapePoint(double x, double y)
		{
			this._x = x;
			this._y = y;
		}

		/// <summary>
		/// Gets the X coordinate.
		/// </summary>
		/// <value>
		/// The X coordinate.
		/// </value>
		public double X => _x;

		/// <summary>
		/// Gets the Y coordinate.
		/// </summary>
		/// <value>
		/// The Y coordinate.
		/// </value>
		public double Y => _y;
	}
}
