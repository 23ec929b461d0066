namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TableGroup, as the report serializers map it.
	/// </summary>
	public class TableGroup
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableFooter Footer { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Group Group { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableHeader Header { get; set; }
		public bool? KeepTogether { get; set; }
		public bool? PreventOrphanedFooter { get; set; }
		public bool? PreventOrphanedHeader { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression[] SortExpressions { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
	}
}
