namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVAggregateEncoding, as the report serializers map it.
	/// </summary>
	public class DVAggregateEncoding : DVEncoding
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Action Action { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.AggregateType? Aggregate { get; set; }
	}
}
