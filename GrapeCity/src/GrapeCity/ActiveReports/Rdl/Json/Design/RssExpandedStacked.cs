namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of RssExpandedStacked, as the report serializers map it.
	/// </summary>
	public class RssExpandedStacked
	{
		public int? RowCount { get; set; }
	}
}
