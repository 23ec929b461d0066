namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Group, as the report serializers map it.
	/// </summary>
	public class Group
	{
		public string DataCollectionName { get; set; }
		public string DataElementName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput? DataElementOutput { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo DocumentMapLabel { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Filter[] Filters { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo[] GroupExpressions { get; set; }
		public string Name { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.StartNewPage? NewPage { get; set; }
		public bool? NewSection { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.BreakLocation? PageBreak { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo PageBreakDisabled { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ParentGroup { get; set; }
		public bool? PrintFooterAtBottom { get; set; }
	}
}
