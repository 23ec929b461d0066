namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TableOfContents, as the report serializers map it.
	/// </summary>
	public class TableOfContents : ReportItem
	{
		public TableOfContents()
		{
			Type = "tableofcontents";
		}

		public global::GrapeCity.ActiveReports.PageReportModel.Length FixedHeight { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableOfContentsLevel[] Levels { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.StartNewPage? NewPage { get; set; }
		public string OverflowName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.BreakLocation? PageBreak { get; set; }
	}
}
