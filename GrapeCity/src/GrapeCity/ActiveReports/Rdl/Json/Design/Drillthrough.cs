namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Drillthrough, as the report serializers map it.
	/// </summary>
	public class Drillthrough
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Parameter[] Parameters { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ReportName { get; set; }
	}
}
