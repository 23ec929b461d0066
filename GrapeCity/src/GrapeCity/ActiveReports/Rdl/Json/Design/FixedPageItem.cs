namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of FixedPageItem, as the report serializers map it.
	/// </summary>
	public class FixedPageItem
	{
		public global::GrapeCity.ActiveReports.PageReportModel.Length? BottomMargin { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Height { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? LeftMargin { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.PaperOrientation? PaperOrientation { get; set; }
		public global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.PageReportModel.ReportItem> ReportItems { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? RightMargin { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public bool? ThrowIfPlaceHoldersEmpty { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? TopMargin { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Width { get; set; }
	}
}
