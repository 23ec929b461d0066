namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TableHeader, as the report serializers map it.
	/// </summary>
	public class TableHeader
	{
		public bool? FixedHeader { get; set; }
		public bool? RepeatOnNewPage { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableRow[] TableRows { get; set; }
	}
}
