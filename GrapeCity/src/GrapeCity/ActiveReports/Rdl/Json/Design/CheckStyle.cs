namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of CheckStyle, as the report serializers map it.
	/// </summary>
	public enum CheckStyle
	{
		Check,
	}
}
