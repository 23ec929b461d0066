namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TableOfContentsLevel, as the report serializers map it.
	/// </summary>
	public class TableOfContentsLevel
	{
		public string DataElementName { get; set; }
		public bool? DisplayFillCharacters { get; set; }
		public bool? DisplayPageNumber { get; set; }
		public string LevelName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public string Type { get; set; }
	}
}
