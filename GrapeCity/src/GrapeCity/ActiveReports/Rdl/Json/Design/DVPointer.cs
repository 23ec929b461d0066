namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVPointer, as the report serializers map it.
	/// </summary>
	public class DVPointer
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo End { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? NeedlePinWidth { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? NeedleWidth { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
	}
}
