namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Parameter, as the report serializers map it.
	/// </summary>
	public class Parameter
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Omit { get; set; }
		public string ParameterName { get; set; }
		public string Type { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
