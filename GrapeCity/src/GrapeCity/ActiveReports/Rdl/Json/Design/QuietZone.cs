namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of QuietZone, as the report serializers map it.
	/// </summary>
	public class QuietZone
	{
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Bottom { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Left { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Right { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Top { get; set; }
	}
}
