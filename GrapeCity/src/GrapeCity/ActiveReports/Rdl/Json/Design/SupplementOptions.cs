namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of SupplementOptions, as the report serializers map it.
	/// </summary>
	public class SupplementOptions
	{
		public global::GrapeCity.ActiveReports.PageReportModel.Length? BarHeight { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo CaptionLocation { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Spacing { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
