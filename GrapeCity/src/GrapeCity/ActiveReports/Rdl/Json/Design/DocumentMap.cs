namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DocumentMap, as the report serializers map it.
	/// </summary>
	public class DocumentMap
	{
		public global::GrapeCity.ActiveReports.PageReportModel.NumberingStyle?[] Levels { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.NumberingStyle? NumberingStyle { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DocumentMapSource? Source { get; set; }
	}
}
