namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVPlotArea, as the report serializers map it.
	/// </summary>
	public class DVPlotArea
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVAxis[] Axes { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVLegend[] Legends { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
	}
}
