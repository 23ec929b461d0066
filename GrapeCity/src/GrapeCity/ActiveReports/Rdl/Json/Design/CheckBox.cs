namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of CheckBox, as the report serializers map it.
	/// </summary>
	public class CheckBox : ReportItem
	{
		public CheckBox()
		{
			Type = "checkbox";
		}

		public global::GrapeCity.ActiveReports.PageReportModel.CheckAlignment? CheckAlignment { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Checked { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementStyle? DataElementStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Text { get; set; }
	}
}
