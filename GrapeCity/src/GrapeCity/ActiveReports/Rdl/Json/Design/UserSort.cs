namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of UserSort, as the report serializers map it.
	/// </summary>
	public class UserSort
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SortExpression { get; set; }
		public string SortExpressionScope { get; set; }
		public string SortTarget { get; set; }
	}
}
