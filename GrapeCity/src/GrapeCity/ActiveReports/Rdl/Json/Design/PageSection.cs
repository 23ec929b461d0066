namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of PageSection, as the report serializers map it.
	/// </summary>
	public class PageSection : Section
	{
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Height { get; set; }
		public string Name { get; set; }
		public bool? PrintOnFirstPage { get; set; }
		public bool? PrintOnLastPage { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ReportItem[] ReportItems { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public string Type { get; set; }
	}
}
