namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ReportItem, as the report serializers map it.
	/// </summary>
	public class ReportItem
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Action Action { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Bookmark { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinitionCollection CustomProperties { get; set; }
		public string DataElementName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput? DataElementOutput { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length Height { get; set; }
		public bool? KeepTogether { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Label { get; set; }
		public string LayerName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Left { get; set; }
		public string Name { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ToolTip { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Top { get; set; }
		public string Type { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length Width { get; set; }
		public int? ZIndex { get; set; }
	}
}
