namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Rectangle, as the report serializers map it.
	/// </summary>
	public class Rectangle : ReportItem
	{
		public Rectangle()
		{
			Type = "rectangle";
		}

		public bool? CanGrow { get; set; }
		public bool? ConsumeWhiteSpace { get; set; }
		public string LinkToChild { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.StartNewPage? NewPage { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Overflow? Overflow { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.BreakLocation? PageBreak { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo PageName { get; set; }
		public global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.PageReportModel.ReportItem> ReportItems { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.RoundingRadius RoundingRadius { get; set; }
	}
}
