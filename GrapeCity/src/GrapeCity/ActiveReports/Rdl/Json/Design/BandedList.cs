namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of BandedList, as the report serializers map it.
	/// </summary>
	public class BandedList : DataRegion
	{
		public BandedList()
		{
			Type = "bandedlist";
		}

		public bool? ConsumeWhiteSpace { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.BandedListDetails Details { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length FixedHeight { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length FixedWidth { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.BandedListFooter Footer { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.BandedListGroup[] Groups { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.BandedListHeader Header { get; set; }
		public string OverflowName { get; set; }
		public bool? PreventOrphanedFooter { get; set; }
		public bool? PreventOrphanedHeader { get; set; }
	}
}
