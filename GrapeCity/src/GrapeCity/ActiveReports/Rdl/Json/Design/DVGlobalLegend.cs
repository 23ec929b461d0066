namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVGlobalLegend, as the report serializers map it.
	/// </summary>
	public class DVGlobalLegend
	{
		public bool? Hidden { get; set; }
		public global::GrapeCity.DataVisualization.Chart.Orientation? Orientation { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Position? Position { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style TextStyle { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style TitleStyle { get; set; }
		public bool? Wrapping { get; set; }
	}
}
