namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ReportSection, as the report serializers map it.
	/// </summary>
	public class ReportSection
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.BodySection Body { get; set; }
		public string DataElementName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput DataElementOutput { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo DisplayName { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.FixedPage FixedPage { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Label { get; set; }
		public string Name { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Page Page { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.PageSection PageFooter { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.PageSection PageHeader { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.ReportSectionType Type { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length Width { get; set; }
	}
}
