namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ContentPlaceHolder, as the report serializers map it.
	/// </summary>
	public class ContentPlaceHolder : ReportItem
	{
		public ContentPlaceHolder()
		{
			Type = "contentplaceholder";
		}

		public bool? ConsumeWhiteSpace { get; set; }
		public global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.PageReportModel.ReportItem> ReportItems { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Text { get; set; }
	}
}
