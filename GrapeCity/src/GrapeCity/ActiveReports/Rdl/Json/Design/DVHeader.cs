namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVHeader, as the report serializers map it.
	/// </summary>
	public class DVHeader : DVHeaderFooter
	{
	}
}
