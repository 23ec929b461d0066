namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ChartSubtype (written from its callers).
	/// </summary>
	public enum ChartSubtype
	{
		Plain,
		Stacked,
		PercentStacked,
		Exploded,
		Smooth,
		Line,
		SmoothLine,
		HighLowClose,
		OpenHighLowClose,
		Candlestick,
		Normal,
		CombinationOverlaid,
		Clustered,
		Scatter,
		Overlap,
		Stacked100,
		Right,
		Point,
		Bubble,
		Stick,
		Candle,
		Bar,
		Vertical,
	}
}
