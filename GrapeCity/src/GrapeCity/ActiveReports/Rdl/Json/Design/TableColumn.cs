namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TableColumn, as the report serializers map it.
	/// </summary>
	public class TableColumn
	{
		public global::GrapeCity.ActiveReports.PageReportModel.AutoWidth? AutoWidth { get; set; }
		public bool? FixedHeader { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length Width { get; set; }
	}
}
