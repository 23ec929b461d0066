namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ReportStyle, as the report serializers map it.
	/// </summary>
	public class ReportStyle
	{
	}
}
