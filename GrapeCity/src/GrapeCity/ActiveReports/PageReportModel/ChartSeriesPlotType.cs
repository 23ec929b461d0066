namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ChartSeriesPlotType (written from its callers).
	/// </summary>
	public enum ChartSeriesPlotType
	{
		Auto,
		Line,
		Point,
		Dot,
	}
}
