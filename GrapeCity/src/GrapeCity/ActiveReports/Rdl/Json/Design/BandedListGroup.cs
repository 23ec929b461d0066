namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of BandedListGroup, as the report serializers map it.
	/// </summary>
	public class BandedListGroup
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.BandedListFooter Footer { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Group Group { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.BandedListHeader Header { get; set; }
		public bool? KeepTogether { get; set; }
		public bool? PreventOrphanedFooter { get; set; }
		public bool? PreventOrphanedHeader { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression[] SortExpressions { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
	}
}
