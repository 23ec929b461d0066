namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TableFooter, as the report serializers map it.
	/// </summary>
	public class TableFooter
	{
		public bool? PrintAtBottom { get; set; }
		public bool? RepeatOnNewPage { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableRow[] TableRows { get; set; }
	}
}
