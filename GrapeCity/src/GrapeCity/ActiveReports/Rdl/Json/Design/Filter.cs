namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Filter, as the report serializers map it.
	/// </summary>
	public class Filter
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo FilterExpression { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection FilterValues { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.FilterOperator? Operator { get; set; }
		public object Type { get; set; }
	}
}
