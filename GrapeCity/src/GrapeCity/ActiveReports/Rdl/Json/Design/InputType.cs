namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of InputType, as the report serializers map it.
	/// </summary>
	public enum InputType
	{
		CheckBox,
		Text,
	}
}
