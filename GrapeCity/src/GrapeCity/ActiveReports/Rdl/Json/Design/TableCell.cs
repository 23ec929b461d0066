namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TableCell, as the report serializers map it.
	/// </summary>
	public class TableCell
	{
		public global::GrapeCity.ActiveReports.PageReportModel.MergePolicy? AutoMergeMode { get; set; }
		public int? ColSpan { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ReportItem Item { get; set; }
		public int? RowSpan { get; set; }
	}
}
