namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of BodySection, as the report serializers map it.
	/// </summary>
	public class BodySection : Section
	{
		public int? Columns { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Height { get; set; }
		public string Name { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ReportItem[] ReportItems { get; set; }
		public object Rows { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public string Type { get; set; }
	}
}
