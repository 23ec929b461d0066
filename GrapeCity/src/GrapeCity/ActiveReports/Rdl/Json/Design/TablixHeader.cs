namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TablixHeader, as the report serializers map it.
	/// </summary>
	public class TablixHeader
	{
		public global::GrapeCity.ActiveReports.PageReportModel.ReportItem Item { get; set; }
		public int? LevelCount { get; set; }
	}
}
