namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVOverlay, as the report serializers map it.
	/// </summary>
	public class DVOverlay
	{
		public global::GrapeCity.ActiveReports.PageReportModel.DV.ReferenceLineAggregateType? AggregateType { get; set; }
		public global::GrapeCity.DataVisualization.Options.AxisType? Axis { get; set; }
		public int? BackwardForecastPeriod { get; set; }
		public global::GrapeCity.DataVisualization.Options.DetailLevel? DetailLevel { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.DisplayType? Display { get; set; }
		public double? End { get; set; }
		public string Field { get; set; }
		public int? ForwardForecastPeriod { get; set; }
		public double? Intercept { get; set; }
		public string LegendLabel { get; set; }
		public string Name { get; set; }
		public int? Order { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.OverlayType? OverlayType { get; set; }
		public int? Period { get; set; }
		public double? Start { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public string Value { get; set; }
	}
}
