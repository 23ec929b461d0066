namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVPlot, as the report serializers map it.
	/// </summary>
	public class DVPlot
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVPlotConfig Config { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVPlotEncodings Encodings { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.PlotChartSubtype? PlotChartSubtype { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType? PlotChartType { get; set; }
		public string PlotName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ChartType? PlotType { get; set; }
	}
}
