namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TablixRow, as the report serializers map it.
	/// </summary>
	public class TablixRow
	{
		public TablixRow()
		{
		}

		public TablixRow(global::GrapeCity.ActiveReports.PageReportModel.Length height, TablixCell[] cells)
		{
			Height = height;
			Cells = cells;
		}

		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TablixCell[] Cells { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Height { get; set; }
	}
}
