namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ToggleImage, as the report serializers map it.
	/// </summary>
	public class ToggleImage
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo InitialState { get; set; }
	}
}
