namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Code49Options, as the report serializers map it.
	/// </summary>
	public class Code49Options
	{
		public int? GroupNumber { get; set; }
		public bool? Grouping { get; set; }
	}
}
