namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of MaxiCodeOptions, as the report serializers map it.
	/// </summary>
	public class MaxiCodeOptions
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Mode { get; set; }
	}
}
