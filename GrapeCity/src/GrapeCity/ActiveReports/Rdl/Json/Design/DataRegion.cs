namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DataRegion, as the report serializers map it.
	/// </summary>
	public class DataRegion : ReportItem
	{
		public string DataSetName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ParameterCollection DataSetParameters { get; set; } = new global::GrapeCity.ActiveReports.PageReportModel.ParameterCollection();
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Filter[] Filters { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.StartNewPage? NewPage { get; set; }
		public bool? NewSection { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo NoRowsMessage { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.BreakLocation? PageBreak { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo PageName { get; set; }
	}
}
