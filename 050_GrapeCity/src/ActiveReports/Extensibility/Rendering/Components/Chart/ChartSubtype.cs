namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	/// <summary>
	/// Defines possible chart subtypes.
	/// </summary>
	public enum ChartSubtype
	{
		/// <summary>
		/// Draws column and bar charts as stacked.
		/// </summary>
		Stacked,

		/// <summary>
		/// Percent stacked.
		/// </summary>
		PercentStacked,

		/// <summary>
		/// Default.
		/// </summary>
		Plain,

		/// <summary>
		/// Draws line and area charts as smoothed.
		/// </summary>
		Smooth,

		/// <summary>
		/// Exploded.
		/// </summary>
		Exploded,

		/// <summary>
		/// Line chart.
		/// </summary>
		Line,

		/// <summary>
		/// Smooth line chart.
		/// </summary>
		SmoothLine,

		/// <summary>
		/// HighLowClose chart.
		/// </summary>
		HighLowClose,

		/// <summary>
		/// OpenHighLowClose chart.
		/// </summary>
		OpenHighLowClose,

		/// <summary>
		/// Candlestick chart.
		/// </summary>
		Candlestick,
	}
}
