namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of SubReport, as the report serializers map it.
	/// </summary>
	public class SubReport : ReportItem
	{
		public SubReport()
		{
			Type = "subreport";
		}

		public bool? InheritStyleSheet { get; set; }
		public bool? MergeTransactions { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo NoRowsMessage { get; set; }
		public string OverflowName { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo PageName { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Parameter[] Parameters { get; set; }
		public string ReportName { get; set; }
		public bool? SubstituteThemeOnSubreport { get; set; }
	}
}
