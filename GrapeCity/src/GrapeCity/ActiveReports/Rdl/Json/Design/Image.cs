namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Image, as the report serializers map it.
	/// </summary>
	public class Image : ReportItem
	{
		public Image()
		{
			Type = "image";
		}

		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleDescription { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo HorizontalAlignment { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MIMEType { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ImageSizing? Sizing { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ImageSource? Source { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo VerticalAlignment { get; set; }
	}
}
