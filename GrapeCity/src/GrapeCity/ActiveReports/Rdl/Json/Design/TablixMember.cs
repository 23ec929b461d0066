namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TablixMember, as the report serializers map it.
	/// </summary>
	public class TablixMember
	{
		public int? BodyCount { get; set; }
		public int? BodyIndex { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TablixMember[] Children { get; set; }
		public string DataElementName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput? DataElementOutput { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Group Group { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TablixHeader Header { get; set; }
		public bool? KeepTogether { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.KeepWithGroup? KeepWithGroup { get; set; }
		public bool? RepeatOnNewPage { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression[] SortExpressions { get; set; }
		public string Type { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
	}
}
