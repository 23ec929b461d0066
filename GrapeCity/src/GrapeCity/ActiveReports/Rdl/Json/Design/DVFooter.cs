namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVFooter, as the report serializers map it.
	/// </summary>
	public class DVFooter : DVHeaderFooter
	{
	}
}
