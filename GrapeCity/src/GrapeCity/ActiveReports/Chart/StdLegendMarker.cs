namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The standard marker drawn beside a legend item. Values match the core chart's StdLegendMarkers.
	/// </summary>
	public enum StdLegendMarker
	{
		None = 0,
		Line = 1,
		Bar = 2,
		Area = 3
	}
}
