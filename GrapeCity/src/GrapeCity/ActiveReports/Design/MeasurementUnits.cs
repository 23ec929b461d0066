namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Determines measurement units of the design surface.
	/// </summary>
	public enum MeasurementUnits
	{
		/// <summary>
		/// Specifies inches.
		/// </summary>
		Inches,
		/// <summary>
		/// Specifies Metric system.
		/// </summary>
		Metric,
		/// <summary>
		/// Specifies base system units.
		/// </summary>
		System,
		/// <summary>
		/// Specifies typographic point.
		/// </summary>
		Point
	}
}
