namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Page, as the report serializers map it.
	/// </summary>
	public class Page
	{
		public global::GrapeCity.ActiveReports.PageReportModel.Length? BottomMargin { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? ColumnSpacing { get; set; }
		public int? Columns { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? LeftMargin { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? PageHeight { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? PageWidth { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.PaperOrientation? PaperOrientation { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? RightMargin { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? TopMargin { get; set; }
	}
}
