namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVCategoryEncoding, as the report serializers map it.
	/// </summary>
	public class DVCategoryEncoding : DVEncoding
	{
		public global::GrapeCity.ActiveReports.PageReportModel.DV.SortType? Sort { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.AggregateType? SortingAggregate { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SortingField { get; set; }
	}
}
