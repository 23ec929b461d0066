namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVDetailEncoding, as the report serializers map it.
	/// </summary>
	public class DVDetailEncoding : DVEncoding
	{
		public bool? ExcludeNulls { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType? Group { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.SortType? Sort { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.AggregateType? SortingAggregate { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SortingField { get; set; }
	}
}
