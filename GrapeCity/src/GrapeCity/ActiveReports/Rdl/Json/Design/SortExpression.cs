namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of SortExpression, as the report serializers map it.
	/// </summary>
	public class SortExpression
	{
		public global::GrapeCity.ActiveReports.PageReportModel.SortByDirection? Direction { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
