namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVCustomLabel, as the report serializers map it.
	/// </summary>
	public class DVCustomLabel
	{
		public global::GrapeCity.ActiveReports.PageReportModel.Length? OffsetX { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? OffsetY { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Text { get; set; }
	}
}
