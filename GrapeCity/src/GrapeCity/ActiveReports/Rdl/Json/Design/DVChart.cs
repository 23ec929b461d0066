namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVChart, as the report serializers map it.
	/// </summary>
	public class DVChart : DataRegion
	{
		public DVChart()
		{
			Type = "dvchart";
		}

		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleDescription { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVBar Bar { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo[] CustomPalette { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVHeaderFooter Footer { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVHeaderFooter Header { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVGlobalLegend Legend { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ChartPalette? Palette { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVPlotArea PlotArea { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVPlot[] Plots { get; set; }
	}
}
