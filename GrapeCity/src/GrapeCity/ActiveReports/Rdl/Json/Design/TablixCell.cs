namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TablixCell, as the report serializers map it.
	/// </summary>
	public class TablixCell
	{
		public TablixCell()
		{
		}

		public TablixCell(global::GrapeCity.ActiveReports.PageReportModel.ReportItem item, int rowSpan, int colSpan)
		{
			Item = item;
			RowSpan = rowSpan;
			ColSpan = colSpan;
		}

		public global::GrapeCity.ActiveReports.PageReportModel.MergePolicy? AutoMergeMode { get; set; }
		public int? ColSpan { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ReportItem Item { get; set; }
		public int? RowSpan { get; set; }
	}
}
