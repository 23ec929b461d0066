namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVLegend, as the report serializers map it.
	/// </summary>
	public class DVLegend
	{
		public bool? Hidden { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo IconColor { get; set; }
		public global::GrapeCity.DataVisualization.Options.LegendType? LegendType { get; set; }
		public double? MaxHeight { get; set; }
		public double? MaxWidth { get; set; }
		public global::GrapeCity.DataVisualization.Chart.Orientation? Orientation { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Position? Position { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.LegendRangeOption[] RangeOptions { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style TextStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Title { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style TitleStyle { get; set; }
	}
}
