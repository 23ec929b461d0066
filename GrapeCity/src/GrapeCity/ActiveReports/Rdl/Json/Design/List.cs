namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of List, as the report serializers map it.
	/// </summary>
	public class List : DataRegion
	{
		public List()
		{
			Type = "list";
		}

		public bool? ConsumeWhiteSpace { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput? DataInstanceElementOutput { get; set; }
		public string DataInstanceName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length FixedHeight { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length FixedWidth { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Group Group { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.GrowDirection? GrowDirection { get; set; }
		public string OverflowName { get; set; }
		public global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.PageReportModel.ReportItem> ReportItems { get; set; }
		public int? RowsOrColumnsCount { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression[] SortExpressions { get; set; }
	}
}
