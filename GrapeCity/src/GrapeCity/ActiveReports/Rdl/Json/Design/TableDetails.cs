namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TableDetails, as the report serializers map it.
	/// </summary>
	public class TableDetails
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Group Group { get; set; }
		public bool? KeepTogether { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression[] SortExpressions { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableRow[] TableRows { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
	}
}
