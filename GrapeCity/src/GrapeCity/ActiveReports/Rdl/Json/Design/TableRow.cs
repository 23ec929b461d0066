namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TableRow, as the report serializers map it.
	/// </summary>
	public class TableRow
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Action Action { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length Height { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableCell[] TableCells { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
	}
}
