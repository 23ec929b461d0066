namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of BandedListBand, as the report serializers map it.
	/// </summary>
	public class BandedListBand
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Action Action { get; set; }
		public bool? CanGrow { get; set; }
		public bool? CanShrink { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length Height { get; set; }
		public bool? KeepTogether { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.StartNewPage? NewPage { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.BreakLocation? PageBreak { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ReportItem[] ReportItems { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Visibility Visibility { get; set; }
	}
}
