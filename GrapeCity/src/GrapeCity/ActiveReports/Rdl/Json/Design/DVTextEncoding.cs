namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVTextEncoding, as the report serializers map it.
	/// </summary>
	public class DVTextEncoding : DVEncoding
	{
		public global::GrapeCity.ActiveReports.PageReportModel.DV.AggregateType? Aggregate { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.TextEncodingTarget? Target { get; set; }
	}
}
