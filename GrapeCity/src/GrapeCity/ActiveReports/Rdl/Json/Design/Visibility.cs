namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Visibility, as the report serializers map it.
	/// </summary>
	public class Visibility
	{
		public bool Hidden { get; set; }
		public string ToggleItem { get; set; }
	}
}
